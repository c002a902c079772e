/*
 * Three map styles, numbered 0 to 2 in declaration order.
 */
namespace LidarWare.Tools
{
    public enum MapStyle
    {
        Road,
        AerialWithLabels,
        HybridWithLabels,
    }
}
