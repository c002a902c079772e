/*
 * Collects records between BeginSum and AvgData and folds them into one record. AvgData leaves the
 * list intact, so calling it again without BeginSum averages the same records together with any
 * summed since.
 */
using System;
using System.Collections.Generic;

namespace VELNONIA.OzData
{
    /// <summary>
    /// Averages the records summed since BeginSum into one record.
    /// </summary>
    public class OzDataAvgGennerator
    {
        List<OzRawData> _summed = new List<OzRawData>();

        public void BeginSum()
        {
            _summed.Clear();
        }

        public void Sum(OzRawData data)
        {
            _summed.Add(data);
        }

        /// <summary>
        /// The summed records averaged bin by bin and field by field, stamped dt; null when nothing
        /// was summed. The shot counts add up; resolution, location and wind direction are those
        /// of the last record.
        /// </summary>
        public OzRawData AvgData(DateTime dt)
        {
            // This return also shields the helpers below, which divide by the count and read
            // _summed[0].
            if (_summed.Count == 0)
                return null;
            OzRawData last = _summed[_summed.Count - 1];
            OzRawData avg = new OzRawData()
            {
                AcquiredAt = dt,
                CH266 = Average(d => d.CH266),
                CH289 = Average(d => d.CH289),
                CH316 = Average(d => d.CH316),
                Photon266 = Average(d => d.Photon266),
                Photon289 = Average(d => d.Photon289),
                Photon316 = Average(d => d.Photon316),
                Resolution = last.Resolution,
                Energy266 = Average(d => d.Energy266),
                Energy289 = Average(d => d.Energy289),
                Energy316 = Average(d => d.Energy316),
                Temperature = Average(d => d.Temperature),
                Baro = Average(d => d.Baro),
                Humidity = Average(d => d.Humidity),
                DevTemperature = Average(d => d.DevTemperature),
                DevHumidity = Average(d => d.DevHumidity),
                WindSpeed = Average(d => d.WindSpeed),
                WindDirection = last.WindDirection,
                Location = last.Location,
            };
            // Shot counts are added, not averaged: three records of AccCount 100 give 300.
            foreach (OzRawData d in _summed)
                avg.AccCount += d.AccCount;
            return avg;
        }

        float Average(Func<OzRawData, float> field)
        {
            float sum = 0;
            foreach (OzRawData d in _summed)
                sum += field(d);
            // Values 1, 2 and 6 give 9 / 3 = 3.
            return sum / _summed.Count;
        }

        float[] Average(Func<OzRawData, float[]> field)
        {
            // Every summed array must be at least as long as the first record's; a shorter or null
            // one throws, and extra bins of a longer one are dropped.
            float[] first = field(_summed[0]);
            if (first == null)
                return null;
            float[] avg = new float[first.Length];
            foreach (OzRawData d in _summed)
            {
                float[] values = field(d);
                // Each value is divided before it is added, so bins of 3 and 5 give 1.5 + 2.5 = 4;
                // the float version divides the total once instead.
                for (int i = 0; i < avg.Length; i++)
                    avg[i] += values[i] / _summed.Count;
            }
            return avg;
        }
    }
}
