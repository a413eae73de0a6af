using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
    public static partial class Graph_Analyzer
    {
        #region SPANNING TREES

        /// <summary>
        /// The tree of the edges a depth-first search from start_vertex walks along. Vertices that
        /// cannot be reached from start_vertex are left out.
        /// </summary>
        public static Tree<V, E> DepthFirstSpanningTree<V, E>(this IGraph<V, E> graph, V start_vertex) where E : IEdge<V>
        {
            var tree = new Tree<V, E>(start_vertex);
            var visited = new HashSet<V> { start_vertex };
            var stack = new Stack<V>();
            stack.Push(start_vertex);
            while (stack.Count > 0)
            {
                var vertex = stack.Pop();
                foreach (var a_vertex in graph.AdjacentVertices(vertex))
                {
                    if (visited.Add(a_vertex))
                    {
                        tree.AddEdge(graph.RetrieveEdges(vertex, a_vertex).First());
                        stack.Push(a_vertex);
                    }
                }
            }
            return tree;
        }

        #endregion
    }
}
