namespace VELNONIA.OzData
{
    /// <summary>
    /// Time averaging; each value is the bin length in seconds, 0 for none.
    /// </summary>
    public enum AverageType
    {
        None = 0,
        DoNotUse = None,
        One = None,

        _20s = 20,
        _30s = 30,
        _40s = 40,
        _50s = 50,
        _1m = 60,
        _2m = 120,
        _3m = 180,
        _4m = 240,
        _5m = 300,
        _10m = 600,
        _15m = 900,
        _30m = 1800,
        _1h = 3600,
    }
}
