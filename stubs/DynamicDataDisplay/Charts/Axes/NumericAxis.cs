// Stand-in for the DynamicDataDisplay chart library: keeps what it is handed, renders nothing.
using System;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes
{
    /// <summary>
    /// A numeric axis; it keeps the label provider whose formatter would write its tick labels.
    /// </summary>
    public class NumericAxis
    {
        public NumericAxis()
        {
            LabelProvider = new NumericLabelProvider();
        }

        public NumericLabelProvider LabelProvider { get; private set; }
    }

    public class NumericLabelProvider
    {
        public Func<LabelTickInfo<double>, string> CustomFormatter { get; set; }
    }
}
