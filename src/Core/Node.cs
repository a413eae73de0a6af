/*
 * Defines the shared vertex base for graph nodes: a 2D position in the topo diagram plus three
 * Storage sets of incident edges, adjacent nodes and dual-polygon nodes, which code in the
 * namespace fills directly. The array properties return fresh arrays in storage order, except
 * DualPolygon_Nodes, which keeps insertion order.
 */
using System.Linq;

namespace Libra.Core
{
    public abstract class Node : Element, IPositionableVertex
    {
        internal Coord2D graphCoord;
        internal Storage<Edge> incidentEdges=new Storage<Edge>();
        internal Storage<Node> adjacentNodes=new Storage<Node>();
        internal Storage<Node> dualPolygon_nodes=new Storage<Node>();


        protected Node(int id, Coord2D graphPosition=default): base(id)
        {
            graphCoord = graphPosition;          
        }

        public Coord2D GraphCoord
        {
            get { return graphCoord; }
        }

        public Edge[] IncidentEdges
        {
            get { return incidentEdges.ToArray(); }
        }

        public Node[] AdjacentNodes
        {
            get { return adjacentNodes.ToArray(); }
        }

        public Node[] DualPolygon_Nodes
        {
            get { return dualPolygon_nodes.ToOrderedList().ToArray(); }
        }


        /// <summary>
        /// Equality here is reference identity, so two distinct nodes at the same position are not
        /// equal.
        /// </summary>
        public bool Equals(IPositionableVertex other)
        {
            if(this == other) return true;

            else return false;
        }

        public override string ToString()
        {
            return base.ToString() +
                   " position_in_topo_diagram:[" + AlgebraRoutines.Round(graphCoord.X) + ";" + AlgebraRoutines.Round(graphCoord.Y) + "]" +
                   " incident_edges[" + incidentEdges.ToSummaryString() + "]" +
                   " adjacent_nodes[" + adjacentNodes.ToSummaryString() + "]" +
                   " dual_polygon_nodes[" + dualPolygon_nodes.ToSummaryString() + "]";
        }


    }
}
