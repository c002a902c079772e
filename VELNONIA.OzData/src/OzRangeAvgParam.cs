namespace VELNONIA.OzData
{
    /// <summary>
    /// The range-averaging table kept in OzRangeAvgParam.settings; a new one is empty.
    /// </summary>
    public class OzRangeAvgParam
    {
        public RangeAvgItem[] RangeAvgItems { get; set; } = new RangeAvgItem[0];
    }
}
