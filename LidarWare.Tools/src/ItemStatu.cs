namespace LidarWare.Tools
{
    /// <summary>
    /// Run state of an acquisition.
    /// </summary>
    public enum ItemStatu
    {
        Stoping,
        Running,
    }
}
