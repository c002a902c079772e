/*
 * Checks that DataLoadingNotifier relays each call to its event in order, and when the interval
 * and property-change events fire. The loader is checked alongside for the interval event and for
 * property notifications, so both types can be bound the same way. One shared list or counter
 * records what is raised across both objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VELNONIA.OzData;
using VELNONIA.OzDCUData;
using Xunit;

namespace VELNONIA.OzVisual.Tests
{
    public class NotifierTests
    {
        // Each call reaches its event once, with the record handed in.
        [Fact]
        public void DataLoadingNotifierRelays()
        {
            DataLoadingNotifier n = new DataLoadingNotifier();
            List<object> seen = new List<object>();
            n.DownloadingDataBegin += (s, e) => seen.Add("begin");
            n.RawDataLoaded += (s, e) => seen.Add(e.Data);
            n.LidarStateLoaded += (s, e) => seen.Add(e.Data);
            n.DownloadingDataEnd += (s, e) => seen.Add("end");
            n.ClearDataRequested += (s, e) => seen.Add("clear");
            n.ComputeParamChanged += (s, e) => seen.Add("param");
            n.TimeAverageTypeChanged += (s, e) => seen.Add("avg");
            n.OzUnitChanged += (s, e) => seen.Add("unit");
            n.CorrectOzChanged += (s, e) => seen.Add("correct");
            OzRawData raw = new OzRawData();
            LidarStateData state = new LidarStateData();

            n.BeginLoadingRawData();
            n.AddRawData(raw);
            n.AddLidarStateData(state);
            n.EndLoadingRawData();
            n.ClearData();
            // Assigning ComputeParam raises exactly one "param" event.
            n.ComputeParam = new OzComputeParam();
            n.TimeAverageType = AverageType._1m;
            // The same value again: the expected list has a single "avg", so an unchanged average
            // type raises nothing.
            n.TimeAverageType = AverageType._1m;
            n.OzUnit = OzDataUnit.mg_m3;
            n.CorrectOz = false;

            Assert.Equal(new object[] { "begin", raw, state, "end", "clear", "param", "avg", "unit", "correct" }, seen);
        }

        // The notifier raises the interval change only while range averaging is on, the
        // loader always.
        [Fact]
        public void IntervalChangeIsRaisedOnlyWhileRangeAveraging()
        {
            int count = 0;
            DataLoadingNotifier n = new DataLoadingNotifier();
            n.RangeAverageIntervalChanged += (s, e) => count++;
            // Range averaging is still off, so this raises nothing.
            n.RangeAverageInterval = 100;
            // Turning averaging on does not raise the interval event itself. The count only
            // reaches 1 with the 300 that follows.
            n.UseRangeAverage = true;
            n.RangeAverageInterval = 300;
            Assert.Equal(1, count);

            DataLoaderEx loader = new DataLoaderEx();
            loader.RangeAverageIntervalChanged += (s, e) => count++;
            // The loader has no averaging switch set and still raises the event, bringing the
            // shared count to 2.
            loader.RangeAverageInterval = 100;
            Assert.Equal(2, count);
        }

        // Bindings to TimeAverageType refresh: the change is notified under the property's name.
        [Fact]
        public void TimeAverageTypeIsNotifiedUnderItsName()
        {
            List<string> names = new List<string>();
            // One handler on both objects, so names lists the notifier's change and then the
            // loader's.
            PropertyChangedEventHandler h = (s, e) => names.Add(e.PropertyName);
            DataLoadingNotifier n = new DataLoadingNotifier();
            DataLoaderEx loader = new DataLoaderEx();
            n.PropertyChanged += h;
            loader.PropertyChanged += h;
            n.TimeAverageType = AverageType._5m;
            loader.TimeAverageType = AverageType._5m;
            // The whole list is compared, so neither object may notify any other property for this
            // change.
            Assert.Equal(new[] { "TimeAverageType", "TimeAverageType" }, names);
        }
    }
}
