using System;
using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
    /// <summary>
    /// This class is similar to the Graph class, but implements a graph as a simple 
    /// path graph. That is, a tree/proper forest that is a path/chain graph. 
    /// </summary>
    public class Path<V, E> : AbstractGraph<V, E>, IGraph<V, E> where E : IEdge<V>
    {
        #region CONSTRUCTORS

        public Path() { }

        public Path(V start_vertex)
        {
            Base_AddVertex(start_vertex);
        }

        public Path(IEnumerable<E> edges)
        {
            AddEdges(edges);
        }

        #endregion

        /// <summary>
        /// The first edge is always accepted. Later edges must attach exactly one new vertex to an
        /// existing vertex that has at most one incident edge, so the graph stays a single chain.
        /// </summary>
        public new bool AddEdge (E edge)
        {
            if (IsEmpty())
            {
                this.Base_AddEdge(edge);
                return true;
            }
            else
            {
                var contains_A = Vertices.Contains(edge.A);
                var contains_B = Vertices.Contains(edge.B);
                if (( contains_A && !contains_B && IncidentEdges(edge.A).Count() <= 1) ||
                    (!contains_A &&  contains_B && IncidentEdges(edge.B).Count() <= 1))
                {
                    this.Base_AddEdge(edge);
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// Once one edge is rejected, the &amp;&amp; short-circuit skips AddEdge for every
        /// remaining edge, so later edges are never tried.
        /// </summary>
        public new bool AddEdges (IEnumerable<E> edges)
        {
            var added_edge = true;
            foreach (var edge in edges)
            {
                added_edge = added_edge && AddEdge (edge);
            }
            return added_edge;
        }
    }
}
