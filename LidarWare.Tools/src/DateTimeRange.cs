/*
 * Start and end times; nothing enforces that EndTime follows StartTime.
 */
using System;

namespace LidarWare.Tools
{
    public class DateTimeRange
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
