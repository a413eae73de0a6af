/*
 * Abstract node carrying only an Id and a topo-diagram position.
 */
namespace Libra.Core
{
    public abstract class NumericNode : Node
    {
        protected NumericNode(int id,  Coord2D topoCoord = default): base(id, topoCoord)
        {
        }
 
    }
}
