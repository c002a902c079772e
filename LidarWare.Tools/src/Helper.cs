using System;
using System.Data.Linq;

namespace LidarWare.Tools
{
    /// <summary>
    /// Conversions between times and plot values, and between float arrays and their stored bytes.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// One plot unit is 1e10 ticks (1000 s), so DateTime values plot as numbers of moderate size.
        /// </summary>
        public static double ToPlotValue(this DateTime dt)
        {
            return dt.Ticks / 1e10;
        }

        public static DateTime ToDateTime(this double plotValue)
        {
            return new DateTime((long)(plotValue * 1e10));
        }

        /// <summary>
        /// A float[] is stored as its little-endian bytes, four per value.
        /// </summary>
        public static Binary ToBinary(this float[] values)
        {
            byte[] bytes = new byte[values.Length * sizeof(float)];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return new Binary(bytes);
        }

        public static float[] ToFloatArray(this Binary bin)
        {
            byte[] bytes = bin.ToArray();
            float[] values = new float[bytes.Length / sizeof(float)];
            Buffer.BlockCopy(bytes, 0, values, 0, values.Length * sizeof(float));
            return values;
        }

        /// <summary>
        /// The first value stored in bin.
        /// </summary>
        public static float ToFloat(this Binary bin)
        {
            return BitConverter.ToSingle(bin.ToArray(), 0);
        }

        public static double[] ToDoubleArray(this float[] values)
        {
            return Array.ConvertAll(values, v => (double)v);
        }
    }
}
