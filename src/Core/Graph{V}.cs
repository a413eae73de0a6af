/*
 * A concrete graph whose edges are BasicEdge pairs, built on Graph<V, BasicEdge<V>>, with
 * constructors from a connectivity table or two parallel sequences and operations that reshape the
 * graph. Merging, replacing, splitting and collapsing all work the same way: matching incident
 * edges are re-created with the new endpoint, the old edges are removed, and then the old vertex
 * is removed. Vertex equality goes through Equals on V.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
    /// <summary>
    /// This class implements a simple graph whose edges are basic edges between
    /// pairs of vertices, with methods for modifying its structure.
    /// </summary>
    public class Graph<V> : Graph<V, BasicEdge<V>>, IGraph<V, BasicEdge<V>>
    {
        #region CONSTRUCTORS

        public Graph() { }

        public Graph(V[,] connectivity)
        {
            // Each row i is one edge, read from columns 0 and 1; further columns are ignored.
            for (int i = 0; i < connectivity.GetLength(0); i++)
            {
                this.AddEdge(connectivity[i, 0], connectivity[i, 1]);
            }
        }

        public Graph(IEnumerable<V> a, IEnumerable<V> b)
        {
            using (var gen_a = a.GetEnumerator())
            using (var gen_b = b.GetEnumerator())
            {
                // Pairs are taken position by position, and construction stops when the shorter
                // sequence runs out.
                while (gen_a.MoveNext() && gen_b.MoveNext())
                {
                    this.AddEdge(gen_a.Current, gen_b.Current);
                }
            }
        }

        #endregion

        #region MODIFICATION METHODS

        public BasicEdge<V> AddEdge (V A, V B)
        {
            var edge = new BasicEdge<V>(A, B);
            AddEdge(edge);
            return edge;
        }

        public List<BasicEdge<V>> AddEdges (IEnumerable<Tuple<V,V>> edges)
        {
            // The list is sized from edges.Count(), which enumerates the input once before the
            // loop enumerates it again.
            var _edges = new List<BasicEdge<V>>(edges.Count());
            foreach (var edge in edges)
            {
                _edges.Add(AddEdge(edge.Item1, edge.Item2));
            }
            return _edges;
        }

        public void MergeVertices (V v, V to_v)
        {
            // Nothing happens unless both vertices are in the graph.
            if (!this.vertices.Keys.Contains(v) || !this.vertices.Keys.Contains(to_v))
                return;
            foreach (var edge in IncidentEdges(to_v))
            {
                // The edge is re-created with to_v replaced by v while keeping its direction, so
                // an edge between v and to_v becomes a loop on v.
                if (edge.A.Equals(to_v)) this.AddEdge(v, edge.B);
                if (edge.B.Equals(to_v)) this.AddEdge(edge.A, v);
                this.Remove(edge);
            }
            this.Remove(to_v);
        }

        public void MergeVertices (IEnumerable<V> vertices)
        {
            // Every later vertex is merged into the first one, so [3, 5, 7] leaves vertex 3
            // carrying the edges of 5 and 7.
            if (vertices.Count() <= 0) return;
            var v = vertices.First();
            bool first = false;
            foreach (var to_v in vertices)
            {
                if (!first) first = true;
                else this.MergeVertices(v, to_v);
            }
        }

        public void ReplaceVertex (V old_vertex, V new_vertex)
        {
            if (!this.vertices.Keys.Contains(old_vertex))
                return;
            // The new vertex is added first, so it exists even when old_vertex has no edges.
            this.AddVertex(new_vertex);
            foreach (var edge in IncidentEdges(old_vertex))
            {
                if (edge.A.Equals(old_vertex)) this.AddEdge(new_vertex, edge.B);
                if (edge.B.Equals(old_vertex)) this.AddEdge(edge.A, new_vertex);
                this.Remove(edge);
            }
            this.Remove(old_vertex);
        }

        public void SplitEdge (BasicEdge<V> e, V v)
        {
            // Using A-v followed by v-B keeps the original A-to-B direction across the two halves.
            AddEdge(e.A, v);
            AddEdge(v, e.B);
            Remove(e);
        }

        public void CollapseVertex (V vertex)
        {
            // Every pair of the vertex's neighbours gets an edge, so neighbours a, b, c gain a-b,
            // a-c and b-c before RemoveNeighborhood runs.
            var vert_pairs = AdjacentVertices(vertex).AllPairs();
            foreach (var vp in vert_pairs)
            {
                this.AddEdge(vp.Item1, vp.Item2);
            }
            this.RemoveNeighborhood(vertex);
        }

        public void CollapseVertex (List<V> vertices)
        {
            // Vertices are collapsed in list order, so each step sees the edges the earlier ones
            // added.
            foreach (var vertex in vertices)
                this.CollapseVertex(vertex);
        }

        /// <summary>
        /// The edge leaves its ends' incident lists first, so MergeVertices does not rewire it into
        /// a loop on A; it is then removed by reference.
        /// </summary>
        public void CollapseEdge (BasicEdge<V> edge)
        {
            this.IncidentEdges(edge.A).Remove(edge);
            this.IncidentEdges(edge.B).Remove(edge);
            // B is folded into A, so A keeps every other edge B had.
            this.MergeVertices(edge.A, edge.B);
            this.Remove(edge);
        }

        public void CollapseEdge (List<BasicEdge<V>> edges)
        {
            // Edges are collapsed in list order, and each one acts on the graph left by the
            // previous collapses.
            foreach (var edge in edges) this.CollapseEdge(edge);
        }

        #endregion
    }
}
