// Stand-in for the DynamicDataDisplay chart library: keeps what it is handed, renders nothing.
namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public struct Range<T>
    {
        public Range(T min, T max)
            : this()
        {
            Min = min;
            Max = max;
        }

        public T Min { get; private set; }

        public T Max { get; private set; }
    }
}
