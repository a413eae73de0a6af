namespace Libra.Core
{
    /// <summary>
    /// Represents a physical element of a structural system (such as a bar or an external force)
    /// </summary>
    public abstract class FormElement : Element
    {
        /// <summary>
        /// The edges start empty. Magnitude-style properties that read edges.LastElement depend on
        /// at least one edge having been stored.
        /// </summary>
        protected FormElement(int id) : base(id) { }

        /// <summary>
        /// Get the symbols associated to the element
        /// (in case it's either a bar [element of the structural system] or an applied force [association of the bar with a representational edge])
        /// </summary>
        public Edge[] Edges => edges.ToArray();

        /// <summary>
        /// Internal structure used to store each edge
        /// </summary>
        internal Storage<Edge> edges = new Storage<Edge>();

        /// <summary>
        /// The summary lists the edges held in storage at the time it is called.
        /// </summary>
        public override string ToString() => base.ToString() + " edges:[" + edges.ToSummaryString() + "]";
    }
}
