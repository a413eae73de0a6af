/*
 * Hidden Grasshopper component that collects a list of points and outputs, as its curve, whatever
 * CompGeometry.ConvexHull2D returns for them.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Collections.Generic;
using Libra.Core;

namespace Libra.GH_Integration
{

    public class ConvexHull2D : BaseComponent
    {
        /// <summary>
        /// GH_Exposure.hidden keeps the component off the toolbar panels.
        /// </summary>
        public ConvexHull2D() : base("Convex Hull in 2D", "ConvexHull2D",
          "Calculate the convex hull in 2D", ComponentCategory.IsoVist, GH_Exposure.hidden, Properties.Resources.icon_question) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "The points whose convex hull is needed", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("ConvexHull polyline", "C", "The 2D convex hull", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var _points = new List<Point3d>();
            // If no points arrive, GetDataList returns false and the empty list is still passed on
            // to ConvexHull2D.
            DA.GetDataList(0, _points);

            DA.SetData(0, CompGeometry.ConvexHull2D(_points));
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("E371CBAF-7DD4-4147-B98E-3C3D28756AD4"); }
        }
    }
}
