using Rhino.Geometry;

namespace Libra.Core
{
    /// <summary>
    /// Represents a bar of the design, that is a structural unit strutting two supports.
    /// A bar can never be associated to an external force.
    /// </summary>
    public class Bar : FormElement
    {
        /// <summary>
        /// Numeric end of the form diagram associated to the bar
        /// </summary>
        public readonly RealNumericNode Form_a;

        /// <summary>
        /// Numeric end of the form diagram associated to the bar
        /// </summary>
        public readonly RealNumericNode Form_b;

        /// <summary>
        /// Indicates if the bar is in compression with the current structural system (after solving the force diagram)
        /// </summary>
        internal bool isInCompression = true;

        /// <summary>
        /// Constructs a bar in Libra's environment given its geometric informations
        /// </summary>
        /// <param name="id">UID of the bar in Libra's environment</param>
        /// <param name="form_a">Numeric end of the form diagram associated to the bar</param>
        /// <param name="form_b">Numeric end of the form diagram associated to the bar</param>
        internal Bar(int id, RealNumericNode form_a, RealNumericNode form_b) : base(id)
        {
            // By convention, the numeric end with the smallest node's id is always Form_a
            if(!(form_a.Id > form_b.Id))
            {
                // Keeping a fixed order by id makes Form_b - Form_a a stable bar direction, which
                // IsPushing compares against.
                Form_a = form_a;
                Form_b = form_b;
            }
            else
            {
                // Equal ids keep the given order, because the test only swaps when form_a has the
                // strictly greater id.
                Form_a = form_b;
                Form_b = form_a;
            }
        }

        /// <summary>
        /// Access the length of the bar in Libra's environment
        /// </summary>
        public double Length => Form_a.Coord.DistanceTo(Form_b.Coord);

        /// <summary>
        /// Access the center of the bar in Libra's environment
        /// </summary>
        public Point3d Center => (Form_a.Coord + Form_b.Coord) / 2;

        /// <summary>
        /// Access the magnitude of the force in the bar 
        /// after solving the force diagram of the current structural system
        /// </summary>
        public double ForceMagnitude => (edges.LastElement.Force_b.Coord - edges.LastElement.Force_a.Coord).Length;

        /// <summary>
        /// Indicates if the bar is in compression with the current structural system (after solving the force diagram)
        /// </summary>
        public bool IsInCompression => isInCompression;

        /// <summary>
        /// The names are used only for display and do not affect the bar's identity.
        /// </summary>
        public override string ToString() => base.ToString() + " ends_in_form_diagram:['" + Form_a.Name + "','" + Form_b.Name + "']";
    }
}
