/*
 * Concrete numeric node holding only an Id and a topo-diagram position.
 */
namespace Libra.Core
{
    public class VirtualNumericNode : NumericNode
    {
        internal VirtualNumericNode(int id, Coord2D topoCoord = default) : base(id,  topoCoord)
        {
        }
    }
}
