/*
 * Public graph that exposes the base add operations and removes a vertex together with every edge
 * touching it. The edge constructor builds the graph by adding each edge, which registers the
 * endpoints along the way.
 */
using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
  public class Graph<V, E> : AbstractGraph<V, E>, IGraph<V, E> where E : IEdge<V>
  {
    #region Constructors and destructors.

    public Graph() : base() { }

    public Graph(IEnumerable<E> edges) : base() {
      AddEdges(edges);
    }
    #endregion

    #region Methods

    public bool AddVertex(V vertex) => Base_AddVertex(vertex);
    public bool AddEdge(E edge) => Base_AddEdge(edge);
    public bool AddEdges(IEnumerable<E> edges) {
      var ok = true;
      foreach (var edge in edges) ok = AddEdge(edge) && ok;
      return ok;
    }

    /// <summary>
    /// An unknown vertex is ignored. Each incident edge is dropped from the edge list, which is not
    /// the list being enumerated, and then the vertex entry itself is removed.
    /// </summary>
    public void RemoveNeighborhood(V vertex) {
      if (!vertices.Keys.Contains(vertex)) return;
      foreach (var e in vertices[vertex].IncidentEdges) {
        Remove(e);
      }
      vertices.Remove(vertex);
    }
    public void RemoveNeighborhood(List<V> vertices) {
      foreach (var v in vertices) RemoveNeighborhood(v);
    }
    public void RemoveNeighborhood(E edge) {
      RemoveNeighborhood(edge.A);
      RemoveNeighborhood(edge.B);
      Remove(edge);
    }

    public void RemoveNeighborhood(List<E> edges) {
      foreach (var e in edges) RemoveNeighborhood(e);
    }

    #endregion
  }
}
