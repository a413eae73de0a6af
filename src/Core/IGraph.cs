using System.Collections.Generic;

namespace Libra.Core
{
    /// <summary>
    /// An interface that defines the methods for a graph.
    /// </summary>
    public interface IGraph<V, E> where E : IEdge<V>
    {
        #region Graph properties

        /// <summary>
        /// A list of all the end points of edges of the graph.
        /// Vertices are also known as nodes or points.
        /// </summary>
        List<V> Vertices { get; }

        /// <summary>
        /// A list of edges of the graph.
        /// </summary>
        List<E> Edges { get; }

        #endregion

        #region Graph functions

        /// <summary>
        /// Add an edge to a graph.
        /// If <paramref name="edge" /> is not yet present in the graph but its end points, those
        /// end points will be added to the object <see cref="Vertices" /> property.
        /// Adding an existing edge to a graph will cause an overwrite.
        /// </summary>
        /// <param name="edge">The edge which should be added.</param>
        /// <returns>
        /// <para>1. <c>true</c> if <paramref name="edge" /> was added to the <see cref="Edges" /> list.</para>
        /// <para>2. <c>false</c> if an unexpected error occurred.</para>
        /// </returns>
        bool AddEdge(E edge);

        /// <summary>
        /// Add multiple edges to the graph.
        /// </summary>
        /// <param name="edges">A list of edges.</param>
        /// <returns>
        /// <para>1. <c>true</c> if all edges are successfully added to the graph.</para>
        /// <para>2. <c>false</c> if an unexpected error occurred.</para>
        /// </returns>
        bool AddEdges(IEnumerable<E> edges);

        /// <summary>
        /// Retrieve a list of edges that connect two vertices.
        /// </summary>
        /// <returns>
        /// <para>1. A list of edges.</para>
        /// <para>2. An <b>null</b> object, i.e. no edges has been retrieved.</para>
        /// </returns>
        List<E> RetrieveEdges(V a, V b);

        /// <summary>
        /// Retrieve a list of edges that have one end point in common with a vertex.
        /// </summary>
        /// <param name="vertex">A vertex of the graph.</param>
        /// <returns>A list of edges that share one of their end points with the vertex.</returns>
        List<E> IncidentEdges(V vertex);

        /// <summary>
        /// Retrieve a list of vertices that are adjacent to a vertex.
        /// </summary>
        /// <param name="vertex">A vertex of the graph</param>
        /// <returns>A list of vertices that are adjacent to a vertex in the graph.</returns>
        List<V> AdjacentVertices(V vertex);

        #endregion
    }
}
