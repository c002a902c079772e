namespace VELNONIA.OzData
{
    /// <summary>
    /// One entry of the range-averaging table; the computations take the table but read none of
    /// its entries.
    /// </summary>
    public class RangeAvgItem
    {
    }
}
