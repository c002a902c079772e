using System;

namespace VELNONIA.OzData
{
    public static class RangeAvgHelper
    {
        /// <summary>
        /// Averages the native bins (bin i at height (i + 1) * resolution) into bins interval
        /// wide from rMin to the end of the data. Bin k takes the native bins with heights in
        /// (rMin + k * interval, rMin + (k + 1) * interval]; its Height is their mean height and its
        /// Res is interval. Only bins that fit whole inside the data are made. rMax does not end
        /// the grid: C62 takes its reference at the channel's usable range, which lies above it,
        /// and the ozone step keeps to RMin..RMax itself. resolutions is replaced by the averaged bins.
        /// </summary>
        public static float[] GetData(float[] data, float resolution, float rMin, float rMax, float interval, ref ResolutionEx[] resolutions)
        {
            int count = Math.Max(0, (int)((data.Length * resolution - rMin) / interval));
            float[] avg = new float[count];
            resolutions = new ResolutionEx[count];
            for (int k = 0; k < count; k++)
            {
                int first = (int)Math.Floor((rMin + k * interval) / resolution);
                int last = Math.Min((int)Math.Floor((rMin + (k + 1) * interval) / resolution), data.Length);
                float sum = 0;
                for (int i = first; i < last; i++)
                    sum += data[i];
                avg[k] = sum / (last - first);
                resolutions[k] = new ResolutionEx((first + last + 1) / 2.0f * resolution, interval);
            }
            return avg;
        }
    }
}
