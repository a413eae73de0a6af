using Rhino.Geometry;

namespace Libra.Core
{
    /// <summary>
    /// Represents a force that is applied on the structural system.
    /// </summary>
    public class Force : FormElement
    {
        /// <summary>
		/// Geometric position of the anchor of the force in the form diagram
		/// </summary>
		public readonly RealNumericNode Anchor;

        /// <summary>
        /// This is fixed at construction and reported directly by Edge.IsPushing.
        /// </summary>
        public readonly bool IsPushing;

        /// <summary>
		/// Constructs a forces in the graphic statics environment.
		/// A force must always be regarded with its arguments type's irreal form,
		/// that means by its anchor its magnitude, its direction and its edges orientation.
		/// </summary>
		/// <param name="id">UID of the force in the graphic statics environment</param>
		/// <param name="anchor">Geometric position of the anchor of the force in the form diagram</param>
		internal Force(int id, RealNumericNode anchor, bool isPushing = false) : base(id)
        {
            // The anchor only locates the force in the form diagram; the magnitude and direction
            // come from the force diagram edge.
            Anchor = anchor;
            IsPushing = isPushing;
        }

        /// <summary>
        /// Access the magnitude of the force in the force diagram
        /// </summary>
        public double Magnitude => (edges.LastElement.Force_b.Coord - edges.LastElement.Force_a.Coord).Length;

        /// <summary>
        /// Access the direction of the force in the force diagram
        /// </summary>
        public Vector3d Direction
        {
            // Unitize leaves a zero vector unchanged, so a force of zero length returns a zero
            // direction.
            get
            {
                // The direction comes from the last stored edge, the same one Magnitude uses.
                var direction = edges.LastElement.Force_b.Coord - edges.LastElement.Force_a.Coord;
                direction.Unitize();
                return direction;
            }
        }

        public override string ToString() => base.ToString() + " anchor:'" + Anchor.Name + "' isPushing:" + IsPushing.ToString();
    }
}
