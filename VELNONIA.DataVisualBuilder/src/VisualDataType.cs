/*
 * Describes one selectable entry for DataTypeVisualSelector: its data type bits and whether
 * checking it unchecks the other exclusive entries.
 */
namespace VELNONIA.DataVisualBuilder
{
    public class VisualDataType
    {
        public VisualDataType()
        {
            IsExclusive = false;
        }

        public VisualDataType(int dataType, bool isExclusive)
        {
            this.DataType = dataType;
            this.IsExclusive = isExclusive;
        }

        public int DataType { get; set; }

        public bool IsExclusive { get; set; }
    }
}
