/*
 * Turns counting parameters or a list of 3D line segments into graphs. The builders return
 * complete, complete bipartite or fixed-table graphs. The segment path runs ToGraph, then
 * ToAnonymizedGraph, then ToConvexAnonymizedGraph: segments become a graph keyed by Coord3D, that
 * graph is renumbered to int vertices with a position map, and every leaf is then folded into a
 * single vertex -1 after its force vector has been recorded.
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using System;

namespace Libra.Core
{
    public static class GraphBuilder
    {
        public static Graph<int> BuildCompleteGraph(int n)
        {
            var graph = new Graph<int>();
            // Each unordered pair i < j is added exactly once, so n = 4 yields the 6 edges 01, 02,
            // 03, 12, 13, 23; for n of 0 or 1 no edge is added.
            for (int i = 0; i < n - 1; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    graph.AddEdge(i, j);
                }
            }
            return graph;
        }

        public static Graph<int> BuildBipartiteGraph(int m, int n)
        {
            var graph = new Graph<int>();
            for (int i = 0; i < m; i++)
            {
                // Right-side vertices are numbered after the left side, so m = 2, n = 3 gives left
                // {0,1}, right {2,3,4} and 6 edges.
                for (int j = m; j < m + n; j++)
                {
                    graph.AddEdge(i, j);
                }
            }
            return graph;
        }

        public static Graph<object> BuildCustomPlanarGraph()
        {
            var custom_connectivity = new object[,]
            {
                { 'a', 'a', 'a', 'a', 4  , 4  , 4  , -100 ,  -100},
                { 4  , -100 , "zz" , 'D', -100, "zz", 'D', "zz" , 'D'}
            };
            // The table holds one edge end per row; Transpose2D is applied because the
            // connectivity constructor reads each row i as the pair [i,0], [i,1].
            return new Graph<object>(custom_connectivity.Transpose2D());
        }

        #region PLANAR DUALS: GRAPHS

        public static Graph<int> ToConvexAnonymizedGraph (this List<Tuple<Coord3D, Coord3D>> segments, out Dictionary<int, Coord3D> positions, out List<Tuple<int, Coord3D>> forces)
        {
            var graph = segments.ToAnonymizedGraph(out positions);
            var open_vertices = graph.Leaves();
            forces = new List<Tuple<int, Coord3D>>();
            if (open_vertices.Count > 0)
            {
                // collecting force data
                foreach (var open_vertex in open_vertices)
                {
                    // A leaf has exactly one incident edge, so First() is that edge.
                    var edge = graph.IncidentEdges(open_vertex).First();
                    // The force on the neighbour points toward the leaf, whichever end it is.
                    forces.Add(new Tuple<int, Coord3D>(edge.OtherEnd(open_vertex), positions[open_vertex] - positions[edge.OtherEnd(open_vertex)]));
                }
                // modifying graph & dictionary
                graph.MergeVertices(open_vertices);
                positions.Remove(open_vertices);
                // The single merged vertex is renamed to -1, so callers find the combined open end
                // under that fixed key.
                graph.ReplaceVertex(open_vertices.First(), -1);
            }
            return graph;
        }

        public static Graph<int> ToAnonymizedGraph (this List<Tuple<Coord3D, Coord3D>> segments, out Dictionary<int, Coord3D> positions)
        {
            Dictionary<Coord3D, int> keys;
            var graph = ToGraph(segments).Anonymize(out keys);
            // Anonymize maps each Coord3D to its int key; Swap inverts that map so positions can
            // be looked up by vertex number.
            positions = keys.Swap();
            return graph;
        } 

        public static Graph<Coord3D> ToGraph (this List<Tuple<Coord3D, Coord3D>> segments)
        {
            var graph = new Graph<Coord3D>();
            foreach (var seg in segments)
            {
                if (!graph.Vertices.Contains(seg.Item1)) graph.AddVertex(seg.Item1);
                if (!graph.Vertices.Contains(seg.Item2)) graph.AddVertex(seg.Item2);
                // GetVertex returns the instance already stored in the graph, so a point shared by
                // several segments becomes one vertex joined to all of them.
                graph.AddEdge(graph.GetVertex(seg.Item1), graph.GetVertex(seg.Item2));
            }
            return graph;
        }

        #endregion
    }
}
