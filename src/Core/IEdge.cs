namespace Libra.Core
{
    /// <summary>
    /// An interface that defines the methods for an edge in graph.
    /// </summary>
    public interface IEdge<V>
    {
        #region Edge endpoints properties

        /// <summary>
        /// The order of A and B is used by the converters, for example as columns 0 and 1 in
        /// ToIncidenceList.
        /// </summary>
        V A { get; }

        V B { get; }

        #endregion

        /// <summary>
        /// Retrieve the end point of this edge opposite to <paramref name="end" />.
        /// </summary>
        V OtherEnd(V end);
    }
}
