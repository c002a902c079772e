namespace VELNONIA.DataVisualBuilder
{
    /// <summary>
    /// Gives the display name of a data type; DataTypeVisualSelector shows it next to each item.
    /// </summary>
    public interface IDataTypeNameConvertor
    {
        string GetNameFromDataType(int dataType);
    }
}
