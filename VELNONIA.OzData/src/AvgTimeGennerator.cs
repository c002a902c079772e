using System;

namespace VELNONIA.OzData
{
    /// <summary>
    /// Gives the ends of successive time-average bins, one AvgType length apart: Current is the
    /// end of the bin that starts at StartTime, each read of Next moves one bin on and returns
    /// its end.
    /// </summary>
    public class AvgTimeGennerator
    {
        int _bin = 1;

        public AverageType AvgType { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime Current
        {
            get { return StartTime.AddSeconds(_bin * (int)AvgType); }
        }

        public DateTime Next
        {
            get
            {
                _bin++;
                return Current;
            }
        }
    }
}
