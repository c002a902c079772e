// Stand-in for the DynamicDataDisplay chart library: keeps what it is handed, renders nothing.
namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A rectangle in data coordinates: its lower-left corner and its size.
    /// </summary>
    public struct DataRect
    {
        public DataRect(double xMin, double yMin, double width, double height)
            : this()
        {
            XMin = xMin;
            YMin = yMin;
            Width = width;
            Height = height;
        }

        public double XMin { get; set; }

        public double YMin { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public static DataRect Create(double xMin, double yMin, double xMax, double yMax)
        {
            return new DataRect(xMin, yMin, xMax - xMin, yMax - yMin);
        }
    }
}
