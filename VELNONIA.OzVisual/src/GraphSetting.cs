/*
 * Pairs an algorithm with a Min and Max value range.
 */
using VELNONIA.OzData;

namespace VELNONIA.OzVisual
{
    public class GraphSetting
    {
        public OzAlgrithms AlgMethod { get; set;}
        public double Min { get; set; }
        public double Max { get; set; }
    }
}
