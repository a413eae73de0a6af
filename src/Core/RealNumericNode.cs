/*
 * Represents a node placed in the form diagram: a 3D point, the nodes, bars and forces connected
 * to it, and an optional visibility domain. The constructor leaves VisibilityDomain null, and
 * BuildVisibilityDomain is the only shown code that sets it, from a design domain. ToString
 * extends the base description with the rounded form position and summaries of the connected
 * collections.
 */
using Rhino.Geometry;

using System.Linq;
using Libra.GH_Integration;

namespace Libra.Core
{
    public class RealNumericNode : NumericNode
    {
        internal Storage<RealNumericNode> connectedNodes=new Storage<RealNumericNode>();
        internal Storage<Bar> connectedBars=new Storage<Bar>();
        internal Storage<Force> connectedForces=new Storage<Force>();


        internal RealNumericNode(int id,  Point3d formCoord=default, Coord2D topoCoord = default): base(id,  topoCoord)
        {
            Coord = formCoord;
            VisibilityDomain = null;


        }

        //Properties
        public Point3d Coord { get; internal set; }

        public Domain VisibilityDomain { get; internal set; }

        public RealNumericNode[] ConnectedNodes
        {
            get { return connectedNodes.ToArray(); }
        }

        public Bar[] ConnectedBars
        {
            get { return connectedBars.ToArray(); }
        }

        public Force[] ConnectedForces
        {
            get { return connectedForces.ToArray(); }
        }
        
        // Methods
        override public string ToString()
        {
            return base.ToString() +
                   " position_in_form_diagram:[" + AlgebraRoutines.Round(Coord.X) + ";" + AlgebraRoutines.Round(Coord.Y)+ ";" + AlgebraRoutines.Round(Coord.Z) + "]" +
                   " connected_nodes:[" + connectedNodes.ToSummaryString() + "]" +
                   " connected_bars:[" + connectedBars.ToSummaryString() + "]" +
                   " connected_forces:[" + connectedForces.ToSummaryString() + "]";
        }

        /// <summary>
        /// An empty design domain leaves VisibilityDomain untouched, as does a non-planar one. A
        /// planar domain without flat regions gets an empty Domain. With flat regions and a master
        /// region, the new domain is built around the 2D isovist computed from the master region,
        /// the void regions and Coord. With flat regions but no master region, it stays unchanged.
        /// </summary>
        internal void BuildVisibilityDomain(Domain designdomain)
        {
            if (designdomain.isEmpty) return;

            if (designdomain.isPlanar)
            {
                if (designdomain.FlatRegionsIn.Length == 0) VisibilityDomain = new Domain();

                else if (designdomain.FlatRegionsIn.Length != 0)
                {
                    if (designdomain.masterRegion!=null)
                    {
                        VisibilityDomain = new Domain(new Point3d[0], new Point3d[0],
                                                                  new LineCurve[0], new LineCurve[0],
                                                                  Visibility.IsoVist2D(designdomain.masterRegion,designdomain.voidRegions,Coord),
                                                                  new Curve[0],true);
                    }
                }
            }

        }
    }
}
