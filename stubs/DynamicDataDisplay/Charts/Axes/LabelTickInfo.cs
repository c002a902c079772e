// Stand-in for the DynamicDataDisplay chart library: keeps what it is handed, renders nothing.
namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes
{
    /// <summary>
    /// The tick whose label is asked for.
    /// </summary>
    public class LabelTickInfo<T>
    {
        public T Tick { get; set; }
    }
}
