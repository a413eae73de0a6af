/*
 * Extension methods that read a graph without changing it: leaf lookup, building a path or cycle
 * from a vertex sequence, and breadth- or depth-first visit orders from a start vertex. The
 * traversals share one scheme: every vertex starts unvisited, a vertex is marked when it is queued
 * or stacked, and it joins the result when it is taken out. The spanning tree method forwards to
 * DepthFirstSpanningTree.
 */
using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
    /// <summary>
    /// This class provides routines for analysing graphs, such as finding leaves,
    /// paths, cycles, spanning trees and traversal orders.
    /// </summary>
    public static partial class Graph_Analyzer
    {
        #region CONNECTIVITY VALIDATION

        public static bool IsProperConnectivity<V>(this V[,] array2D)
        {
            // Accepts either a 2×N or an N×2 layout of edge pairs.
            return array2D.GetLength(0) == 2 || array2D.GetLength(1) == 2;
        }

        #endregion

        /// <summary>
        /// Only vertices of degree exactly 1 qualify, so isolated vertices are excluded; results
        /// follow the order of graph.Vertices.
        /// </summary>
        public static List<V> Leaves<V, E>(this Graph<V, E> graph) where E : IEdge<V>
        {
            var components = new List<V>();
            foreach (var vertex in graph.Vertices)
                if (graph.IncidentEdges(vertex).Count == 1) components.Add(vertex);
            return components;
        }

        public static Path<V, E> Path<V, E>(this IGraph<V, E> graph, IEnumerable<V> vertices) where E : IEdge<V>
        {
            var path = new Path<V, E>(vertices.First());
            // The flag skips the first element, which already seeds the path, so each later vertex
            // is paired with the one before it.
            var first = false;
            var last_vertex = vertices.First();
            foreach (var vertex in vertices)
            {
                if (first)
                {
                    var edges = graph.RetrieveEdges(last_vertex, vertex);
                    // Consecutive vertices with no edge between them are skipped silently, and the
                    // bool from Path.AddEdge is ignored.
                    if (edges.Count() > 0) path.AddEdge(edges.First());
                    last_vertex = vertex;
                }
                else first = true;
            }
            return path;
        }

        public static Path<V, E> Cycle<V, E>(this IGraph<V, E> graph, IEnumerable<V> vertices) where E : IEdge<V>
        {
            var cycle = graph.Path(vertices);
            // The closing edge joins the last vertex back to the first; Path.AddEdge decides
            // whether it is accepted.
            var edges = graph.RetrieveEdges(vertices.Last(), vertices.First());
            if (edges.Count() > 0) cycle.AddEdge(edges.First());
            return cycle;
        }

        public static Tree<V, E> MinimumSpanningTree<V, E>(this IGraph<V, E> graph, V start_vertex) where E : IEdge<V>
        {
            return graph.DepthFirstSpanningTree(start_vertex); 
        }

        public static IEnumerable<V> BreadthFirstPath<V, E>(this IGraph<V, E> graph, V start_vertex) where E : IEdge<V>
        {
            var path = new List<V>();
            var visited = new Dictionary<V, bool>();
            foreach (var v in graph.Vertices) visited.Add(v, false);
            var queue = new Queue<V>();
            // Marking on enqueue rather than dequeue keeps a vertex from being queued twice when
            // several visited neighbours share it.
            visited[start_vertex] = true;
            queue.Enqueue(start_vertex);
            while (queue.Count > 0)
            {
                var vertex = queue.Dequeue();
                path.Add(vertex);
                foreach (var a_vertex in graph.AdjacentVertices(vertex))
                {
                    if (!visited[a_vertex])
                    {
                        visited[a_vertex] = true;
                        queue.Enqueue(a_vertex);
                    }
                }
            }
            // Only vertices reachable from start_vertex appear, ordered by distance in edges: for
            // edges 0-1, 0-2, 1-3 from 0 the result is 0, 1, 2, 3.
            return path;
        }

        public static IEnumerable<V> DepthFirstPath<V, E>(this IGraph<V, E> graph, V start_vertex) where E : IEdge<V>
        {
            var path = new List<V>();
            var visited = new Dictionary<V, bool>();
            foreach (var v in graph.Vertices) visited.Add(v, false);
            var stack = new Stack<V>();
            visited[start_vertex] = true;
            stack.Push(start_vertex);
            while (stack.Count > 0)
            {
                // The stack pops the most recently pushed neighbour first, so for neighbours 1, 2
                // of vertex 0 the order begins 0, 2.
                var vertex = stack.Pop();
                path.Add(vertex);
                foreach (var a_vertex in graph.AdjacentVertices(vertex))
                {
                    if (!visited[a_vertex])
                    {
                        // Marking on push means each vertex is pushed once, and it is placed by
                        // the first vertex that reached it.
                        visited[a_vertex] = true;
                        stack.Push(a_vertex);
                    }
                }
            }
            return path;
        }

        public static IEnumerable<Path<V, E>> AllPaths<V, E>(this IGraph<V, E> graph, V start_vertex, V end_vertex) where E : IEdge<V>
        {
            return new List<Path<V, E>>();
        }

        public static bool LongestSpanningBranch<T>(this IEnumerable<IEdge<T>> edges, out T[] vertices)
        {
            vertices = new T[0];
            return true;
        }
    }
}
