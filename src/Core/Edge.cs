using System;

namespace Libra.Core
{
    /// <summary>
    /// Represents an edge that relates three 'representations' of an element of the structural system:
    /// its topological and form rendering (given by two nodes each (2 x 2 = 4 nodes)) and its force rendering as a vector.
    /// Henceforth, even if an EDGE can be associated to another NON-EDGE (FORCE or BAR)(the force associated to an
    /// element of the structural system)
    /// we still call this object 'Edge' (so that it is compliant with the literature of structural design).
    /// It's a vocabulary misnomer that must be kept in mind.
    /// </summary>
    public class Edge : Element, IEdge<Node>
    {
        /// <summary>
        /// Constructs an edge in Libra's environments that associates four nodes together along with a symbol
        /// </summary>
        /// <param name="id">UID of the edge in Libra's environment</param>
        /// <param name="edgeType">Symbolic decoration of the edge</param>
        /// <param name="topo_a">Start of the topological rendering (associated to Edge.A property through inheritance)</param>
        /// <param name="topo_b">End of the topological rendering (associated to Edge.B property through inheritance)</param>
        /// <param name="force_a">Start of the force rendering</param>
        /// <param name="force_b">End of the force rendering</param>
        internal Edge(int id, EdgeType edgeType, NumericNode topo_a, NumericNode topo_b, AlphabeticNode force_a, AlphabeticNode force_b) : base(id)
        {
            // The nodes are fixed at construction; only TopoEdgeSide and AssociatedFormElement
            // change afterwards.
            this.EdgeType = edgeType;
            Topo_a = topo_a;
            Topo_b = topo_b;
            Force_a = force_a;
            Force_b = force_b;
        }

        public readonly EdgeType EdgeType;
        internal readonly NumericNode Topo_a;
        internal readonly NumericNode Topo_b;
        internal readonly AlphabeticNode Force_a;
        internal readonly AlphabeticNode Force_b;

        /// <summary>
        /// Relates the topological side in which the edge must be written
        /// </summary>
        internal Side TopoEdgeSide;

        /// <summary>
        /// Indicates with type of node to extract through member A, B or OtherEnd member functions
        /// </summary>
        /// <param name="type">Either NumericNode or AlphabeticNode</param>
        /// <returns></returns>
        public static bool WorkWith(Type type)
        {
            // Any other type is rejected and leaves the current setting unchanged.
            if(type == typeof(NumericNode) || type == typeof(AlphabeticNode))
            {
                // This setting is static, so it switches A, B and OtherEnd for every edge at once,
                // not just for one edge.
                workWith = type;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Access the first end of the edge
        /// </summary>
        public Node A
        {
            get
            {
                // The selection depends on the shared workWith setting, so a caller that changes
                // it affects every other user of A and B.
                if(workWith == typeof(NumericNode)) return Topo_a;
                else if(workWith == typeof(AlphabeticNode)) return Force_a;
                // This cannot be reached through WorkWith, which only accepts the two node types.
                return null;
            }
        }

        /// <summary>
        /// Access the second end of the edge
        /// </summary>
        public Node B
        {
            get
            {
                if(workWith == typeof(NumericNode)) return Topo_b;
                else if(workWith == typeof(AlphabeticNode)) return Force_b;
                return null;
            }
        }

        /// <summary>
        /// Find the other end of the edge
        /// </summary>
        /// <param name="end">One of the edge's end</param>
        /// <returns></returns>
        public Node OtherEnd(Node end)
        {
            // Any node that is not A, including one that belongs to neither end, returns A.
            if(end.Equals(A)) return B;
            else return A;
        }

        /// <summary>
        /// Access the element of the structural system related to the edge
        /// </summary>
        public FormElement AssociatedFormElement { get; internal set; }

        /// <summary>
        /// Indicates if the associated force is pushing the end of the associated element of the structural system
        /// </summary>
        public bool IsPushing
        {
            get
            {
                if(AssociatedFormElement is Bar)
                {
                    var bar = AssociatedFormElement as Bar;
                    // A force vector that does not point the same way as the bar's Form_a to
                    // Form_b direction counts as pushing.
                    return !CompGeometry.IsDirectedLike(Force_b.Coord - Force_a.Coord, bar.Form_b.Coord - bar.Form_a.Coord);
                }
                else if(AssociatedFormElement is Force)
                {
                    var force = AssociatedFormElement as Force;
                    return force.IsPushing;
                }
                else return false;
            }
        }

        /// <summary>
        /// Access the length of the edge in the rendering of the node type T, whatever WorkWith
        /// holds; Node itself follows WorkWith.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public double Length<T>() where T : Node => typeof(T) == typeof(NumericNode) ? TopoLength
            : typeof(T) == typeof(AlphabeticNode) ? Force_a.GraphCoord.DistanceTo(Force_b.GraphCoord) : A.GraphCoord.DistanceTo(B.GraphCoord);

        /// <summary>
        /// Access the length of the edge in the force diagram space.
        /// This property makes sense only when the associated element is a Force.
        /// </summary>
        public double ForceLength => Force_a.Coord.DistanceTo(Force_b.Coord);

        /// <summary>
        /// Access the length of the edge in the topological diagram space
        /// </summary>
        public double TopoLength => Topo_a.GraphCoord.DistanceTo(Topo_b.GraphCoord);
        /// <summary>
        /// This throws if AssociatedFormElement has not been set yet.
        /// </summary>
        public override string ToString() => base.ToString() + " type:" + EdgeType.ToString() + " ends_in_topo_diagram:['" + Topo_a.Name + "','" + Topo_b.Name + "'] ends_in_force_diagram:['" + Force_a.Name + "','" + Force_b.Name + "'] associated_form_object:"
            + AssociatedFormElement.GetType().Name + "'" + AssociatedFormElement.Name + "' topo_edge_side:" + TopoEdgeSide.ToString();

        #region Variables
        /// <summary>
        /// The default is the topological rendering.
        /// </summary>
        private static Type workWith = typeof(NumericNode);
        #endregion
    }
}
