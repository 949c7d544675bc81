// Stand-in for the Hexamap library's CompassPoint: the six directions of a hex cell.
namespace Hexamap
{
    /// <summary>Clockwise from N; N and S keep X, the other four step to the next column.</summary>
    public enum CompassPoint
    {
        N,
        NE,
        SE,
        S,
        SW,
        NW
    }
}
