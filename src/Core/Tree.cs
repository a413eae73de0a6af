using System;
using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
    /// <summary>
    /// This class is similar to the Graph class, but implements a graph as a simple 
    /// tree graph. That is, an edge is only added when exactly one of its ends
    /// already belongs to the tree.
    /// </summary>
    public class Tree<V, E> : AbstractGraph<V, E>, IGraph<V, E> where E : IEdge<V>
    {
        #region CONSTRUCTORS

        public Tree() { }

        public Tree(V start_vertex)
        {
            Base_AddVertex(start_vertex);
        }

        public Tree(IEnumerable<E> edges)
        {
            AddEdges(edges);
        }

        #endregion

        /// <summary>
        /// Accepts an edge only when exactly one of its ends is already in the tree. This prevents
        /// cycles and disconnected pieces. The first edge into an empty tree is always accepted.
        /// </summary>
        public new bool AddEdge(E edge)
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
                if ((contains_A && !contains_B) || (!contains_A && contains_B))
                {
                    this.Base_AddEdge(edge);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// After the first rejection the short-circuit stops any further edges from being added,
        /// and the result is false.
        /// </summary>
        public new bool AddEdges(IEnumerable<E> edges)
        {
            var added_edge = true;
            foreach (var edge in edges)
            {
                added_edge = added_edge && AddEdge(edge);
            }
            return added_edge;
        }
    }
}
