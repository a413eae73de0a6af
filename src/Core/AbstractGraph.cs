/*
 * Stores an undirected graph as a dictionary from each vertex to its features (the stored vertex,
 * a list of neighbours and a list of incident edges), plus one ordered list of all edges whose
 * positions are what IndexOf reports. Derived classes add vertices and edges through the protected
 * Base_ methods. Adding an edge registers any missing endpoint, links both ends to each other, and
 * links each end to the edge, so queries can read these per-vertex lists directly.
 */
using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
  public abstract class AbstractGraph<V, E> where E : IEdge<V>
  {
    #region Bool return methods

    public bool IsEmpty() => vertices.Count == 0 && edges.Count == 0;
    public bool ContainsVertex(V vertex) => vertices.ContainsKey(vertex);
    public bool ContainsEdge(E edge) => edges.Contains(edge);

    protected bool Base_AddVertex(V vertex) {
      if (vertices.ContainsKey(vertex)) return false;
      vertices.Add(vertex, new VertexFeatures(vertex, new List<V>(), new List<E>()));
      return true;
    }
    /// <summary>
    /// Never rejects an edge. A repeated or parallel edge is appended again, so neighbour lists can
    /// hold the same vertex more than once, and a self-loop puts its vertex and edge twice into one
    /// entry.
    /// </summary>
    protected bool Base_AddEdge(E edge) {
      Base_AddVertex(edge.A);
      Base_AddVertex(edge.B);
      vertices[edge.A].AdjacentVertices.Add(edge.B);
      vertices[edge.B].AdjacentVertices.Add(edge.A);
      vertices[edge.A].IncidentEdges.Add(edge);
      vertices[edge.B].IncidentEdges.Add(edge);
      edges.Add(edge);
      return true;
    }

    /// <summary>
    /// Refuses a vertex that still has incident edges; an unknown vertex makes the dictionary
    /// indexer throw KeyNotFoundException.
    /// </summary>
    public bool Remove(V vertex) {
      if (vertices[vertex].IncidentEdges.Count() > 0) return false;
      vertices.Remove(vertex);
      return true;
    }
    public bool Remove(IEnumerable<V> vertices) {
      var ok = true;
      foreach (var v in vertices) {
        // Remove is called before the && so that every vertex is still tried after a failure; the
        // result is false if any one failed.
        ok = Remove(v) && ok;
      }
      return ok;
    }
    public bool Remove(E edge) => edges.Remove(edge);
    public bool Remove(IEnumerable<E> edges) {
      var ok = true;
      foreach (var e in edges) {
        ok = Remove(e) && ok;
      }
      return ok;
    }
    #endregion

    #region Auxiliary methods

    /// <summary>
    /// Return the live internal lists, so changing them changes the graph, unlike Vertices and
    /// Edges below, which hand out copies.
    /// </summary>
    public List<V> AdjacentVertices(V vertex) => vertices[vertex].AdjacentVertices;
    public List<E> IncidentEdges(V vertex) => vertices[vertex].IncidentEdges;
    public List<int> IndexesOfIncidentEdges(V vertex) {
      var incidentEdges = IncidentEdges(vertex);
      var indexes = new List<int>(incidentEdges.Count);
      for (var i = 0; i < incidentEdges.Count; i++) indexes.Add(IndexOf(incidentEdges[i]));
      return indexes;
    }
    /// <summary>
    /// Edges present in both endpoint lists; Intersect also drops duplicates.
    /// </summary>
    public List<E> RetrieveEdges(V a, V b) => vertices[a].IncidentEdges.Intersect(vertices[b].IncidentEdges).ToList();
    public List<V> IsolatedVertices() {
      var isolated = new List<V>();
      foreach (var vertex in vertices.Keys) {
        if (AdjacentVertices(vertex).Count() == 0) isolated.Add(vertex);
      }
      return isolated;
    }

    #endregion

    #region Query methods

    public List<V> Vertices => vertices.Keys.ToList();
    public List<E> Edges => new List<E>(edges);
    public int IndexOf(E edge) => edges.IndexOf(edge);
    public V GetVertex(V vertex) => vertices[vertex].Value;
    #endregion

    #region Struct

    protected struct VertexFeatures
    {
      public VertexFeatures(V vertex = default, List<V> adjacentVertices = null, List<E> incidentEdges = null) {
        Value = vertex;
        AdjacentVertices = adjacentVertices;
        IncidentEdges = incidentEdges;
      }
      public V Value { get; }
      public List<V> AdjacentVertices { get; }
      public List<E> IncidentEdges { get; }

    }

    #endregion

    #region Protected fields

    protected readonly Dictionary<V, VertexFeatures> vertices = new Dictionary<V, VertexFeatures>();
    protected readonly List<E> edges = new List<E>();

    #endregion
  }
}
