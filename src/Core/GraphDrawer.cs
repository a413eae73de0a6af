using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
    public static class GraphDrawer
    {
        /// <summary>
        /// Try to order adjacent edges in the graph in a consecutive order such that it forms a closed cycle.
        /// </summary>
        internal static bool SortCycle<E, V>(this List<E> edges, out List<V> vertices) where E : IEdge<V>
        {
            #region guard clauses

            // Check if the cycle is an empty n-gon.
            if (edges.Count == 0)
            {
                vertices = new List<V>();
                return true;
            }

            #endregion

            var edges_todo = new Arrangement<E>(edges); // List of edges that were not yet sorted.
            var sorted_edges = new Arrangement<E>(edges.Count()); // List of edges that were sorted.

            // Try to find a sequence of adjacent edges that form a cycle around the origin.
            // Insert the first arbitrary edge.
            vertices = new List<V> { edges.ElementAt(0).A, edges.ElementAt(0).B };

            sorted_edges.Add(edges.ElementAt(0));
            edges_todo.Remove(edges.ElementAt(0));

            var new_vert = 1;
            while (!vertices.ElementAt(0)
                .Equals(vertices.ElementAt(new_vert))) //Stop whenever vert 0 is been found for at least second time.
            {
                var is_adjacent = false;

                // Removing an item ends the enumeration at once through the break, which keeps the
                // foreach valid after the list changes.
                foreach (var edge in edges_todo)
                    if (edge.A.Equals(vertices.ElementAt(new_vert)) || edge.B.Equals(vertices.ElementAt(new_vert)))
                    {
                        sorted_edges.Add(edge);
                        edges_todo.Remove(edge);
                        // Steps to the far end of the matched edge, whichever end matched.
                        vertices.Add(edge.A.Equals(vertices.ElementAt(new_vert)) ? edge.B : edge.A);

                        new_vert++;
                        is_adjacent = true;
                        break;
                    }

                if (!is_adjacent)
                    // No next edge could be found!
                    return false;
            }

            // If the cycle is not a closed cycle return false: n edges close it at vertex n.
            if (new_vert != edges.Count) return false;

            // The caller's list takes the sorted order.
            edges.Clear();
            edges.AddRange(sorted_edges);
            return true;
        }
    }
}
