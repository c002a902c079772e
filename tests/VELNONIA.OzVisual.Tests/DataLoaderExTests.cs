/*
 * Drives DataLoaderEx through background loads and exports, and checks them against values
 * computed directly. Loader builds three records, All spans them, and Load subscribes to the
 * begin, data and end events, starts a CH289 load and blocks until the end event. Pr2 computes
 * each expected product with a separate OzComputer on the same default parameters, so loaded
 * values are compared with the computer's own output. The export tests write into a fresh
 * temporary directory and read the CSV files or the .ozr database back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Threading;
using LidarWare.Tools;
using VELNONIA.OzData;
using Xunit;

namespace VELNONIA.OzVisual.Tests
{
    public class DataLoaderExTests
    {
        /// <summary>
        /// Every record time is an offset from this instant, so the ranges, file names and expected
        /// stamps all follow from it.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2024, 1, 2, 3, 4, 5);

        /// <summary>A loader holding three records 30 s apart.</summary>
        static DataLoaderEx Loader()
        {
            // Default compute parameters, the same as Pr2 uses, so loaded and expected products
            // come from one configuration.
            DataLoaderEx loader = new DataLoaderEx() { ComputeParam = new OzComputeParam() };
            for (int i = 0; i < 3; i++)
                loader.AddRawData(Records.Make(T0.AddSeconds(30 * i)));
            return loader;
        }

        static DateTimeRange All()
        {
            // The third record sits exactly at EndTime, and LoadRaisesOneEventPerRecord expects
            // three events, so the end of the range counts as inside.
            return new DateTimeRange() { StartTime = T0, EndTime = T0.AddSeconds(60) };
        }

        /// <summary>Runs one background load and returns the events in the order raised.</summary>
        static List<object> Load(DataLoaderEx loader, OzDataType type)
        {
            List<object> events = new List<object>();
            // The events are raised off the test thread, so the end handler signals this and Load
            // waits on it.
            ManualResetEventSlim done = new ManualResetEventSlim();
            loader.LoadingCaculatedDataBegin += (s, e) => events.Add("begin");
            loader.CaculatedDataLoaded += (s, e) => events.Add(e);
            loader.LoadingCaculatedDataEnd += (s, e) => { events.Add("end"); done.Set(); };
            loader.LoadCaculatedDataAsync(OzChannelType.CH289, type, All());
            // The wait is bounded, so a load that never ends fails the test instead of hanging it.
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            return events;
        }

        static float[] Pr2(OzRawData raw)
        {
            ResolutionEx[] res = null;
            // No range averaging here, so the expected values sit on the records' native bins, as
            // the loaded events do.
            return new OzComputer() { ComputeParam = new OzComputeParam() }.ComputePR2(raw, OzChannelType.CH289, false, null, 0, ref res);
        }

        // One event per record, with its heights and values.
        [Fact]
        public void LoadRaisesOneEventPerRecord()
        {
            DataLoaderEx loader = Loader();
            List<object> events = Load(loader, OzDataType.PR2);

            Assert.Equal("begin", events.First());
            Assert.Equal("end", events.Last());
            NotifyCaculatedDataEventArgs[] data = events.OfType<NotifyCaculatedDataEventArgs>().ToArray();
            // The events arrive in record order, one per record, stamped with each record's
            // acquisition time.
            Assert.Equal(loader.RawDatas.Select(r => r.AcquiredAt), data.Select(e => e.AccquiredAt));
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(Records.NativeBins().Select(b => b.Height), data[i].Resolutions);
                Assert.Equal(Pr2(loader.RawDatas[i]), data[i].Data.ToFloatArray());
                // A PR2 load on CH289 is reported as the Square289 algorithm.
                Assert.Equal(OzAlgrithms.Square289, data[i].Algrithm);
                Assert.Equal(Records.Res, data[i].Res);
            }
        }

        // With a 20 s average, one event per bin that holds records, stamped with the bin end,
        // carrying the product of the bin's averaged records; the last bin holds the last record.
        [Fact]
        public void TimeAverageRaisesOneEventPerBin()
        {
            DataLoaderEx loader = new DataLoaderEx() { ComputeParam = new OzComputeParam(), TimeAverageType = AverageType._20s };
            // With 20 s bins, records at 0 and 10 s fall in the bin ending at 20, 30 s in the one
            // ending at 40, and 60 s in the one ending at 80. The bin ending at 60 holds no record
            // and raises no event.
            foreach (int s in new[] { 0, 10, 30, 60 })
                loader.AddRawData(Records.Make(T0.AddSeconds(s)));
            OzRawData doubled = loader.RawDatas[1];
            // Doubling the second record makes the averaged bin differ from both of its members,
            // so plain copying would fail the check.
            doubled.CH289 = doubled.CH289.Select(v => 2 * v).ToArray();
            NotifyCaculatedDataEventArgs[] data = Load(loader, OzDataType.PR2).OfType<NotifyCaculatedDataEventArgs>().ToArray();

            Assert.Equal(new[] { T0.AddSeconds(20), T0.AddSeconds(40), T0.AddSeconds(80) }, data.Select(e => e.AccquiredAt));
            float[] first = Pr2(loader.RawDatas[0]), second = Pr2(doubled), averaged = data[0].Data.ToFloatArray();
            for (int i = 0; i < Records.Bins; i++)
                Assert.Equal((first[i] + second[i]) / 2, averaged[i], Math.Abs(first[i]) * 1e-4 + 1e-4);
            Assert.Equal(Pr2(loader.RawDatas[2]), data[1].Data.ToFloatArray());
            Assert.Equal(Pr2(loader.RawDatas[3]), data[2].Data.ToFloatArray());
        }

        [Fact]
        public void NoneGivesBeginAndEndOnly()
        {
            // A None load still raises begin and end but no data event.
            Assert.Equal(new object[] { "begin", "end" }, Load(Loader(), OzDataType.None));
        }

        // A record without location loads at 0, 0, 0; a failing record (longer than the
        // calibration curves) still ends the load, whose end carries the error, and the next load runs.
        [Fact]
        public void LoadsAfterAMissingLocationOrAFailure()
        {
            DataLoaderEx loader = Loader();
            loader.RawDatas[0].Location = null;
            // One bin longer than the calibration curves, which the test expects to fail with
            // IndexOutOfRangeException.
            loader.RawDatas[1].CH266 = new float[Records.Bins + 1];
            Exception error = null;
            // This handler is added before Load's own and is overwritten at every end, so after
            // the second load it holds that load's error.
            loader.LoadingCaculatedDataEnd += (s, e) => error = ((AsyncCompletedEventArgs)e).Error;

            NotifyCaculatedDataEventArgs[] data = Load(loader, OzDataType.PR2).OfType<NotifyCaculatedDataEventArgs>().ToArray();
            // Single shows that only record 0 produced data, so the failure in record 1 also stops
            // record 2 from being loaded.
            Assert.Equal(new[] { 0f, 0f, 0f }, new[] { data.Single().Longitude, data[0].Latitude, data[0].Altitude });
            Assert.IsType<IndexOutOfRangeException>(error);
            // With the failing record removed, the other two load and the end reports no error.
            loader.RawDatas.RemoveAt(1);
            Assert.Equal(2, Load(loader, OzDataType.PR2).OfType<NotifyCaculatedDataEventArgs>().Count());
            Assert.Null(error);
        }

        // One CSV per record, named by time, channel and type, laid out as header, metadata,
        // column names, then height and value per bin.
        [Fact]
        public void ExportWritesOneCsvPerRecord()
        {
            DataLoaderEx loader = Loader();
            string dir = NewDir();
            loader.ExportCalculateData(All(), null, dir, OzChannelType.CH289, OzDataType.PR2, null);

            Assert.Equal(3, Directory.GetFiles(dir).Length);
            OzRawData raw = loader.RawDatas[1];
            // The file name is the time as yyyyMMddHHmmss, then an underscore, then the channel
            // and the data type.
            string[] lines = File.ReadAllLines(Path.Combine(dir, string.Format("{0:yyyyMMddHHmmss}_{1}{2}.csv", raw.AcquiredAt, OzChannelType.CH289, OzDataType.PR2)));
            // Three header lines, then one line per bin.
            Assert.Equal(3 + Records.Bins, lines.Length);
            Assert.Equal("Datetime,Range Resolution,Temperature,Pressure,Altitude", lines[0]);
            Assert.Equal(string.Format("{0},{1},{2},{3},{4}", raw.AcquiredAt, raw.Resolution, raw.Temperature, raw.Baro, raw.Location.Altitude), lines[1]);
            Assert.Equal("Height(Meter),Value", lines[2]);
            Assert.Equal(string.Format("{0:F0},{1:F2}", 150f, Pr2(raw)[19]), lines[3 + 19]);
        }

        // The OzAlgrithms form writes one set of files per selected bit.
        [Fact]
        public void ExportOfAnAlgrithmSetWritesOneSetPerBit()
        {
            string dir = NewDir();
            // Three bits times three records gives nine files. CO3 is written under CH266,
            // Square289 under CH289 as PR2, and Extinction316 under CH316 as EXT.
            Loader().ExportCalculateData(All(), dir, OzAlgrithms.CO3 | OzAlgrithms.Square289 | OzAlgrithms.Extinction316, null);

            string[] names = Directory.GetFiles(dir).Select(Path.GetFileName).ToArray();
            Assert.Equal(9, names.Length);
            foreach (string set in new[] { "_" + OzChannelType.CH266 + OzDataType.CO3, "_" + OzChannelType.CH289 + OzDataType.PR2, "_" + OzChannelType.CH316 + OzDataType.EXT })
                Assert.Equal(3, names.Count(n => n.EndsWith(set + ".csv")));
        }

        // The raw export writes the device row and the records inside the sailing's window,
        // which wins over the range and takes both its ends.
        [Fact]
        public void ExportDataWritesTheSailingWindowToAnOzrFile()
        {
            DataLoaderEx loader = Loader();
            loader.DevName = "lidar";
            string path = Path.Combine(NewDir(), "a.ozr");
            List<int> progress = new List<int>();
            Sailing sailing = new Sailing() { StartAt = T0.AddSeconds(30), EndAt = T0.AddSeconds(60), Location = new GeoLocation() };
            // The range is the single instant T0, which holds only the first record. The sailing's
            // window of 30 to 60 s wins and keeps the records at both of its ends.
            loader.ExportData(new DateTimeRange() { StartTime = T0, EndTime = T0 }, sailing, path, "first export", progress.Add);

            // Progress is reported through the callback and finishes at 100.
            Assert.Equal(100, progress.Last());
            // SqlCeConnection opens the written file as SQLite, so plain SQL reads it back.
            using (SqlCeConnection conn = new SqlCeConnection("Data Source=" + path))
            {
                conn.Open();
                DbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT Comment FROM Oz_dev";
                Assert.Equal("first export", cmd.ExecuteScalar());
                cmd.CommandText = "SELECT COUNT(*) FROM Oz_sailing";
                // SQLite returns COUNT(*) as a 64-bit integer, hence 1L.
                Assert.Equal(1L, cmd.ExecuteScalar());
                cmd.CommandText = "SELECT Ch_316 FROM Oz_raw ORDER BY AcquiredAt";
                List<byte[]> rows = new List<byte[]>();
                using (DbDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                        rows.Add((byte[])reader[0]);
                // Each Ch_316 blob must equal that record's CH316 as returned by ToBinary, in time
                // order.
                Assert.Equal(loader.RawDatas.Skip(1).Select(r => r.CH316.ToBinary().ToArray()), rows);
            }
        }

        static string NewDir()
        {
            // A fresh directory per test keeps the file counts free of other tests' output.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
