/*
 * An undirected edge between two vertices that takes its identity from a shared static counter at
 * construction, so equality and hashing follow that number rather than the endpoints.
 */
using System;

namespace Libra.Core
{
  public struct BasicEdge<V> : IEdge<V>
  {
    #region Constructors and destructors.

    public BasicEdge(V v1, V v2) {
      A = v1;
      B = v2;
      id = next_id;
      BasicEdge<V>.next_id++;
    }
    #endregion

    public V A { get; }
    public V B { get; }

    #region Related Methods

    /// <summary>
    /// Any value other than A, including one that is neither end, yields A.
    /// </summary>
    public V OtherEnd(V end) {
      if (end.Equals(A)) return B;
      else return A;
    }

    /// <summary>
    /// Compares endpoints in either orientation, unlike Equals.
    /// </summary>
    public bool IsSimilar(BasicEdge<V> other) {
      return (A.Equals(other.A) && B.Equals(other.B)) || (A.Equals(other.B) && B.Equals(other.A));
    }
    public override bool Equals(object other) {
      if (!(other is BasicEdge<V>)) return false;
      return Equals((BasicEdge<V>)other);
    }
    public bool Equals(BasicEdge<V> other) {
      return id == other.id;
    }

    public override int GetHashCode() {
      unchecked {
        var result = -2128831035;
        return result ^ id.GetHashCode();
      }
    }
    #endregion

    public static int next_id;
    private readonly int id;
  }
}
