using Rhino.Geometry;

namespace Libra.Core
{
    /// <summary>
    /// Represents a node position that must be plotted along with a letter.
    /// Usually refers to a point in the force diagram.
    /// </summary>
    public class AlphabeticNode : Node
    {
        /// <summary>
        /// Constructs a new AlphabeticNode in Libra's environment
        /// </summary>
        /// <param name="id">UID of the node in Libra's environment</param>
        /// <param name="coord">Plotting position of the node</param>
        /// <param name="topoCoord">Position of the node in the topological space</param>
        internal AlphabeticNode(int id, Point3d coord = default, Coord2D topoCoord = default) : base(id, topoCoord) => Coord = coord;

        /// <summary>
        /// Position of the node along two perpendicular dimensions in the plotting space
        /// </summary>
        public Point3d Coord { get; internal set; }

        /// <summary>
        /// The coordinates are rounded only for display; the stored values stay exact.
        /// </summary>
        public override string ToString() => base.ToString() + " position_in_force_diagram:[" + AlgebraRoutines.Round(Coord.X) + ";" + AlgebraRoutines.Round(Coord.Y) + ";" + AlgebraRoutines.Round(Coord.Z) + "]";
    }
}
