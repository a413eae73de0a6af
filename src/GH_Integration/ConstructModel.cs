/*
 * Builds the starting model for a Grasshopper definition from anchor points, force vectors and a
 * design domain. SolveInstance reads the three inputs and checks that every point has a vector. It
 * then adds one negated force per point to a fresh ModelWithDomain, collecting the Id of the first
 * element each call returns. After the loop a snapshot is stored as InitialModel, the model goes
 * to the single output, and the inherited painter is reset and redrawn with it.
 */
using System;
using System.Collections.Generic;

using Galapagos;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;

using Libra.Core;

namespace Libra.GH_Integration
{
    public class ConstructModel : BaseComponent
    {
        public ConstructModel()
          : base("Construct Model", "ConstructModel",
              "Construct an interim model with domain (geometric boundaries)",
              ComponentCategory.Model,
              Properties.Resources.icon_build_model)
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Anchor node", "P", "The points where the interim forces are applied to", GH_ParamAccess.list);
            pManager.AddVectorParameter("Force vector", "F", "The vectors of the applied forces. The interim forces are the opposite ones", GH_ParamAccess.list);
            pManager.AddGenericParameter("Design domain", "D", "The geometric boundaries where the policy transformations are constrained", 
                GH_ParamAccess.item);

            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[1].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[2].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Model object", "M", "The (initial) interim model", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> pts = new List<Point3d>();
            List<Vector3d> vecs = new List<Vector3d>();
            // Starts as a default Domain, which stays in place if GetData cannot read input 2.
            Domain dom = new Domain();

            DA.GetDataList(0, pts);
            DA.GetDataList(1, vecs);
            DA.GetData(2, ref dom);

            // Fewer vectors than points stops the solve with an error and no output. For example,
            // 3 points and 2 vectors fails here, while 2 points and 3 vectors passes.
            if (vecs.Count < pts.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Each anchor node needs a force vector.");
                return;
            }

            // Filled with one Id per point, in point order, each taken from the first Force that
            // AddForce returns.
            List<int> anchorNodeIds = new List<int>();
            ModelWithDomain model = new ModelWithDomain(new Model(), dom, anchorNodeIds);

            for (int i = 0; i < pts.Count; i++)
            {
                // The applied force vectors are negated, because the interim forces are the
                // opposite of the applied ones. Each point takes the vector at the same index, and
                // extra vectors are ignored.
                Core.Force[] tmp = model.AddForce(new Coord3D(-vecs[i].X, -vecs[i].Y, -vecs[i].Z), new Coord3D(pts[i].X, pts[i].Y, pts[i].Z), true);
                anchorNodeIds.Add(tmp[0].Id);
            }

            // Set only after every force has been added, so InitialModel is built from the model
            // in its anchored state.
            model.InitialModel = new ModelWithDomain(model);

            DA.SetData(0, model);

            painter.Init();
            painter.BuildModel(model);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this Guid in saved definitions, so it must
            // not change.
            get { return new Guid("2E02B3BA-2DB7-43C2-86BD-23B579BE3E4E"); }
        }
    }
}
