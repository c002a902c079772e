// Stand-in for the DynamicDataDisplay chart library: keeps what it is handed, renders nothing.
namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    /// <summary>
    /// Base of the limits a plotter keeps for its visible area.
    /// </summary>
    public abstract class ViewportRestriction
    {
    }
}
