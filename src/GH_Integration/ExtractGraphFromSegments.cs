/*
 * Turns a list of line segments into a graph with GraphBuilder.ToConvexAnonymizedGraph and outputs
 * three things: its edge–vertex incidence list as a tree, the vertex positions as a list, and the
 * force leaf edges as a tree. Hidden exposure keeps the component off the toolbar.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Libra.Core;
using System.Windows;

namespace Libra.GH_Integration
{
    public class ExtractGraphFromSegments : BaseComponent
    {
        public ExtractGraphFromSegments() : base("Extract a graph connectivity from a set of segments", "ExtractGraph", "Extract Segment connectivity", ComponentCategory.IsoVist, Libra.Properties.Resources.icon_question)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("GH line segments", "S", "XXXX", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Connectivity", "C", "Incidence list of the graph described by the segment; each entry is an edge; leaves (=forces) are connected to a single vertex -1", GH_ParamAccess.tree);
            pManager.AddPointParameter("Positions", "P", "The position of each points; ordered by index of vertex", GH_ParamAccess.list);
            pManager.AddGenericParameter("Forces/Reactions", "F", "The leaf edges corresponding to the forces; each entry provides the index of the application point and the vector describing the magnitude and direction of the force; direction is given as goind from the segment's first end to the segment's second end", GH_ParamAccess.tree);
        }

        /// <summary>
        /// Stops with an error if no line list can be read. Otherwise the segments are converted to
        /// the library's coordinate type before the graph is built.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!GH_Converter.TryGetList(DA, 0, out List<Line> segs))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input is not a valid list of Line segments.");
                return;
            }

            var dual = GraphBuilder.ToConvexAnonymizedGraph(GH_Converter.ToCoord3D(segs), out var dualPts, out var dualForces);

            DA.SetDataTree(0, GH_Converter.ToDataTree(dual.ToIncidenceList_EV()));
            // Positions are taken from dualPts.Values, so they come out in that collection's value
            // order.
            DA.SetDataList(1, GH_Converter.ToPoint3d(dualPts.Values));
            // Each force pairs its integer index with its vector, which is converted to a Point3d
            // so the pairs can be packed into a data tree.
            var dualF = new List<System.Tuple<int, Point3d>>();
            foreach (var f in dualForces)
                dualF.Add(new System.Tuple<int, Point3d>(f.Item1, GH_Converter.ToPoint3d(f.Item2)));
            DA.SetDataTree(2, GH_Converter.ToDataTree(dualF));
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override System.Guid ComponentGuid
        {
            get
            {
                return new System.Guid("d0617482-3796-45b5-8e00-50c34dd0f7cc");
            }
        }
    }
}
