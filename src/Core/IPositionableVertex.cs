namespace Libra.Core
{
    /// <summary>
    /// An interface that defines methods for a positionable vertex.
    /// </summary>
    public interface IPositionableVertex
    {
        #region Coordinate properties

        /// <summary>
        /// A coordinate of this vertex in topological space computed by the script.
        /// </summary>
        Coord2D GraphCoord { get; }

        #endregion

        #region Vertex function

        /// <summary>
        /// Check if two elements are equal and are of the same type.
        /// </summary>
        /// <param name="element">Another element.</param>
        /// <returns>
        /// <para>1. <c>true</c> if both elements are identical in type and value.</para>
        /// <para>2. <c>false</c> if both are not.</para>
        /// </returns>
        bool Equals(IPositionableVertex element);

        #endregion
    }
}
