/*
 * Converts graphs and incidence lists between several forms: edge-to-vertex and vertex-to-edge
 * lists, inverted or chained lists, boolean adjacency and incidence matrices, and copies whose
 * items are renumbered as consecutive integers. Most overloads taking List values hand the
 * dictionary to Cast and reuse the IEnumerable version, so the work lives in one place. Every
 * integer numbering follows enumeration order: dictionary keys by position, and values by first
 * appearance. The out mappings return that numbering so callers can turn indices back into items.
 */
using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
    /// <summary>
    /// A static class for working with information in graphs.
    /// </summary>
    public static partial class GraphConverter
    {
        #region EV

        /// <summary>
        /// Pairs start and end by position and stops at the shorter sequence, so for three starts
        /// and two ends only two edges are built.
        /// </summary>
        public static Dictionary<BasicEdge<V>, List<V>> ToIncidenceList_EV<V>(IEnumerable<V> start,
            IEnumerable<V> end)
        {
            var edges = new List<BasicEdge<V>>();
            using (var objStart = start.GetEnumerator())
            using (var objEnd = end.GetEnumerator())
                while (objStart.MoveNext() && objEnd.MoveNext()) edges.Add(new BasicEdge<V>(objStart.Current, objEnd.Current));

            return ToIncidenceList_EV<V, BasicEdge<V>>(edges);
        }

        public static Dictionary<E, List<V>> ToIncidenceList_EV<V, E>(this IEnumerable<E> edges) where E : IEdge<V>
        {
            var EV_incidencelist = new Dictionary<E, List<V>>();
            // Add throws if two edges compare equal, so duplicate edges in the input fail here
            // rather than being merged.
            foreach (var edge in edges) EV_incidencelist.Add(edge, new List<V> { edge.A, edge.B });
            return EV_incidencelist;
        }

        public static Dictionary<E, List<V>> ToIncidenceList_EV<V, E>(this IGraph<V, E> graph) where E : IEdge<V>
        {
            return graph.Edges.ToIncidenceList_EV<V, E>();
        }

        #endregion

        #region VE

        public static Dictionary<V, List<E>> ToIncidenceList_VE<V, E>(this IGraph<V, E> graph) where E : IEdge<V>
        {
            var output = new Dictionary<V, List<E>>();
            // Each vertex gets the list IncidentEdges returns for it, so a vertex with no edges
            // still appears as a key.
            foreach (var vertex in graph.Vertices) output.Add(vertex, graph.IncidentEdges(vertex));
            return output;
        }

        #endregion

        #region Swap, Merge

        /// <summary>
        /// Inverts the incidence, for example {a:[x,y], b:[y]} becomes {x:[a], y:[a,b]}. A key
        /// whose list is empty does not appear in the result.
        /// </summary>
        public static Dictionary<B, List<A>> Swap<A, B>(this IDictionary<A, IEnumerable<B>> AB_IncidenceList)
        {
            var BA_IncidenceList = new Dictionary<B, List<A>>();

            foreach (var keypair in AB_IncidenceList)
            foreach (var item in keypair.Value)
            {
                if (!BA_IncidenceList.Keys.Contains(item)) BA_IncidenceList.Add(item, new List<A>());
                // Skips a key already recorded for this item, so repeated items in one source list
                // add the key once.
                if (!BA_IncidenceList[item].Contains(keypair.Key)) BA_IncidenceList[item].Add(keypair.Key);
            }

            return BA_IncidenceList;
        }

        public static Dictionary<B, List<A>> Swap<A, B>(this IDictionary<A, List<B>> AB_IncidenceList)
        {
            return AB_IncidenceList.Cast<A, List<B>, IEnumerable<B>>().Swap();
        }

        /// <summary>
        /// Chains A-to-B with B-to-C into A-to-C. For example, {a:[e]} with {e:[u,v]} gives
        /// {a:[u,v]}. Every b listed under A must be a key of BC_IncidenceList, or the lookup
        /// throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<A, List<C>> Merge<A, B, C>(
            this IDictionary<A, IEnumerable<B>> AB_IncidenceList,
            IDictionary<B, IEnumerable<C>> BC_IncidenceList)
        {
            var AC_IncidenceList = new Dictionary<A, List<C>>();

            foreach (var keypair in AB_IncidenceList)
            {
                if (!AC_IncidenceList.Keys.Contains(keypair.Key)) AC_IncidenceList.Add(keypair.Key, new List<C>());

                foreach (var b in keypair.Value)
                foreach (var c in BC_IncidenceList[b])
                    AC_IncidenceList[keypair.Key].Add(c);

                // Removes repeats for this key, since two b's that share a c would each add it.
                AC_IncidenceList[keypair.Key] = AC_IncidenceList[keypair.Key].Distinct().ToList();
            }

            return AC_IncidenceList;
        }

        public static Dictionary<A, List<C>> Merge<A, B, C>(
            this IDictionary<A, List<B>> AB_IncidenceList,
            IDictionary<B, List<C>> BC_IncidenceList)
        {
            return AB_IncidenceList.Cast<A, List<B>, IEnumerable<B>>()
                .Merge(BC_IncidenceList.Cast<B, List<C>, IEnumerable<C>>());
        }

        #endregion

        #region Adjacency

        public static Dictionary<A, List<A>> ToAdjacencyList_AA<A, B>(this IDictionary<A, List<B>> AB_IncidenceList)
        {
            return AB_IncidenceList.Cast<A, List<B>, IEnumerable<B>>().ToAdjacencyList_AA();
        }

        public static Dictionary<B, List<B>> ToAdjacencyList_BB<A, B>(this IDictionary<A, List<B>> AB_IncidenceList)
        {
            return AB_IncidenceList.Cast<A, List<B>, IEnumerable<B>>().ToAdjacencyList_BB();
        }

        #endregion

        #region Matrix

        /// <summary>
        /// Rows and columns both use the index each key has in the dictionary's enumeration. The
        /// matrix is only as symmetric as the lists: {p:[q], q:[]} sets [0,1] but not [1,0]. A
        /// value that is not also a key throws KeyNotFoundException.
        /// </summary>
        public static bool[,] ToAdjacencyMatrix<A>(this IDictionary<A, IEnumerable<A>> AA_AdjacencyList,
            out Dictionary<A, int> mapping)
        {
            var n = AA_AdjacencyList.Count;
            mapping = new Dictionary<A, int>(n);

            // ElementAt walks the dictionary from its start on every call, so this loop does
            // quadratic work in the key count.
            for (var i = 0; i < n; i++)
                mapping.Add(AA_AdjacencyList.ElementAt(i).Key, i);

            var matrix = new bool[n, n];
            matrix.Populate(false);

            foreach (var keypair in AA_AdjacencyList)
            foreach (var val in keypair.Value)
                matrix[mapping[keypair.Key], mapping[val]] = true;

            return matrix;
        }

        public static bool[,] ToAdjacencyMatrix<A>(this IDictionary<A, IEnumerable<A>> AA_AdjacencyList)
        {
            return AA_AdjacencyList.ToAdjacencyMatrix(out _);
        }

        public static bool[,] ToAdjacencyMatrix<A>(this IDictionary<A, List<A>> AA_AdjacencyList,
            out Dictionary<A, int> mapping)
        {
            return AA_AdjacencyList.Cast<A, List<A>, IEnumerable<A>>().ToAdjacencyMatrix(out mapping);
        }

        public static bool[,] ToAdjacencyMatrix<A>(this IDictionary<A, List<A>> AA_AdjacencyList)
        {
            return AA_AdjacencyList.ToAdjacencyMatrix(out _);
        }

        /// <summary>
        /// Rows follow key order. Columns follow the order in which values first appear across all
        /// lists, so {p:[x,y], q:[y,z]} maps x, y and z to columns 0, 1 and 2.
        /// </summary>
        public static bool[,] ToIncidenceMatrix<A, B>(this IDictionary<A, IEnumerable<B>> AB_IncidenceList,
            out Dictionary<A, int> A_mapping, out Dictionary<B, int> B_mapping)
        {
            A_mapping = new Dictionary<A, int>(AB_IncidenceList.Count);
            for (var i = 0; i < AB_IncidenceList.Count; i++)
                A_mapping.Add(AB_IncidenceList.ElementAt(i).Key, i);

            var cnt = 0;
            B_mapping = new Dictionary<B, int>();
            foreach (var val in AB_IncidenceList.Values)
            foreach (var v in val)
                if (!B_mapping.Keys.Contains(v))
                {
                    B_mapping.Add(v, cnt);
                    cnt++;
                }

            var matrix = new bool[A_mapping.Count, B_mapping.Count];
            matrix.Populate(false);

            foreach (var keypair in AB_IncidenceList)
            foreach (var val in keypair.Value)
                matrix[A_mapping[keypair.Key], B_mapping[val]] = true;

            return matrix;
        }

        public static bool[,] ToIncidenceMatrix<A, B>(this IDictionary<A, IEnumerable<B>> AB_IncidenceList)
        {
            return AB_IncidenceList.ToIncidenceMatrix(out _, out _);
        }

        public static bool[,] ToIncidenceMatrix<A, B>(this IDictionary<A, List<B>> AB_IncidenceList,
            out Dictionary<A, int> A_mapping, out Dictionary<B, int> B_mapping)
        {
            return AB_IncidenceList.Cast<A, List<B>, IEnumerable<B>>().ToIncidenceMatrix(out A_mapping, out B_mapping);
        }

        public static bool[,] ToIncidenceMatrix<A, B>(this IDictionary<A, List<B>> AB_IncidenceList)
        {
            return AB_IncidenceList.ToIncidenceMatrix(out _, out _);
        }

        /// <summary>
        /// Lists the column indices of the true cells in each row, keyed by row index. A row with
        /// no true cell still gets an empty list.
        /// </summary>
        public static Dictionary<int, List<int>> ToList(this bool[,] Matrix)
        {
            var myList = new Dictionary<int, List<int>>(Matrix.GetLength(0));
            for (var row_i = 0; row_i < Matrix.GetLength(0); row_i++)
            {
                var row = new List<int>();
                for (var col_i = 0; col_i < Matrix.GetLength(1); col_i++)
                    if (Matrix[row_i, col_i])
                        row.Add(col_i);
                myList.Add(row_i, row);
            }

            return myList;
        }

        /// <summary>
        /// Builds one row per edge, in the order of graph.Edges, holding end A in column 0 and end
        /// B in column 1.
        /// </summary>
        public static V[,] ToIncidenceList<V, E>(this Graph<V, E> graph) where E : IEdge<V>
        {
            var array = new V[graph.Edges.Count, 2];
            var cnt = 0;
            foreach (var edge in graph.Edges)
            {
                array[cnt, 0] = edge.A;
                array[cnt, 1] = edge.B;
                cnt++;
            }

            return array;
        }

        #endregion

        #region Anonymization

        /// <summary>
        /// Numbers the vertices in the order of g.Vertices and rebuilds only the edges with those
        /// numbers. A vertex with no edge therefore has a mapping entry but is passed to no AddEdge
        /// call.
        /// </summary>
        public static Graph<int> Anonymize<V, E>(this Graph<V, E> g, out Dictionary<V, int> mapping) where E : IEdge<V>
        {
            mapping = new Dictionary<V, int>(g.Vertices.Count);
            var cnt = 0;
            foreach (var v in g.Vertices)
            {
                mapping.Add(v, cnt);
                cnt++;
            }

            var anon_graph = new Graph<int>();
            foreach (var edge in g.Edges) anon_graph.AddEdge(mapping[edge.A], mapping[edge.B]);
            return anon_graph;
        }

        public static Graph<int> Anonymize<V, E>(this Graph<V, E> g) where E : IEdge<V>
        {
            return g.Anonymize(out _);
        }

        /// <summary>
        /// Keys take their position in the dictionary. Values are numbered by first appearance
        /// across all lists, so {p:[x,y], q:[y,z]} becomes {0:[0,1], 1:[1,2]}.
        /// </summary>
        public static Dictionary<int, List<int>> Anonymize<A, B>(this IDictionary<A, IEnumerable<B>> AB_IncidenceList,
            out Dictionary<A, int> keyMapping, out Dictionary<B, int> valueMapping)
        {
            var n = AB_IncidenceList.Count();
            keyMapping = new Dictionary<A, int>(n);
            valueMapping = new Dictionary<B, int>();

            var anon_B_cntr = 0;
            for (var key_i = 0; key_i < n; key_i++)
            {
                var keypair = AB_IncidenceList.ElementAt(key_i);
                keyMapping.Add(keypair.Key, key_i);

                foreach (var b in keypair.Value)
                    if (!valueMapping.Keys.Contains(b))
                    {
                        valueMapping.Add(b, anon_B_cntr);
                        anon_B_cntr++;
                    }
            }

            var AnonAB_IncidenceList = new Dictionary<int, List<int>>(n);
            // Every key gets a list before filling starts, so a key with an empty list still maps
            // to an empty list.
            for (var i = 0; i < n; i++) AnonAB_IncidenceList[i] = new List<int>();

            foreach (var keypair in AB_IncidenceList)
            foreach (var b in keypair.Value)
                AnonAB_IncidenceList[keyMapping[keypair.Key]].Add(valueMapping[b]);

            return AnonAB_IncidenceList;
        }

        public static Dictionary<int, List<int>> Anonymize<A, B>(this IDictionary<A, IEnumerable<B>> AB_IncidenceList)
        {
            return AB_IncidenceList.Anonymize(out _, out _);
        }

        public static Dictionary<int, List<int>> Anonymize<A, B>(this IDictionary<A, List<B>> AB_IncidenceList,
            out Dictionary<A, int> keyMapping, out Dictionary<B, int> valueMapping)
        {
            return AB_IncidenceList.Cast<A, List<B>, IEnumerable<B>>().Anonymize(out keyMapping, out valueMapping);
        }

        public static Dictionary<int, List<int>> Anonymize<A, B>(this IDictionary<A, List<B>> AB_IncidenceList)
        {
            return AB_IncidenceList.Anonymize(out _, out _);
        }

        /// <summary>
        /// Numbers values by first appearance, row by row, and keeps each row's length. For
        /// example, [[c,a],[a]] becomes [[0,1],[1]] with c→0 and a→1.
        /// </summary>
        public static int[][] Anonymize<T>(this T[][] jaggedArray, out Dictionary<T, int> mapping)
        {
            mapping = new Dictionary<T, int>();
            var anon_val = 0;

            for (var i = 0; i < jaggedArray.Length; i++)
                for (var j = 0; j < jaggedArray[i].Length; j++)
                    if (!mapping.Keys.Contains(jaggedArray[i][j]))
                    {
                        mapping.Add(jaggedArray[i][j], anon_val);
                        anon_val++;
                    }

            var AnonJaggedArray = new int[jaggedArray.Length][];
            for (var i = 0; i < jaggedArray.Length; i++)
            {
                AnonJaggedArray[i] = new int[jaggedArray[i].Length];

                for (var j = 0; j < jaggedArray[i].Length; j++)
                    AnonJaggedArray[i][j] = mapping[jaggedArray[i][j]];
            }

            return AnonJaggedArray;
        }

        public static int[][] Anonymize<T>(this T[][] jaggedArray)
        {
            return jaggedArray.Anonymize(out _);
        }

        /// <summary>
        /// Foreach over a two-dimensional array visits it row by row, so [[b,a],[a,b]] gives b→0
        /// and a→1, and the result is [[0,1],[1,0]].
        /// </summary>
        public static int[,] Anonymize<T>(this T[,] array2D, out Dictionary<T, int> mapping)
        {
            mapping = new Dictionary<T, int>();
            var anon_val = 0;

            foreach (var item in array2D)
                if (!mapping.Keys.Contains(item))
                {
                    mapping.Add(item, anon_val);
                    anon_val++;
                }

            var Anon2DArray = new int[array2D.GetLength(0), array2D.GetLength(1)];
            for (var i = 0; i < array2D.GetLength(0); i++)
            for (var j = 0; j < array2D.GetLength(1); j++)
                Anon2DArray[i, j] = mapping[array2D[i, j]];

            return Anon2DArray;
        }

        public static int[,] Anonymize<T>(this T[,] array2D)
        {
            return array2D.Anonymize(out _);
        }

        #endregion
    }
}
