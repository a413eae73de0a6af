/*
 * Reads the transformation history stored on a model and exposes it per iteration. For each
 * iteration it gives the force selection, node placement and force indeterminacy rules, the
 * entropy rate, the selected force set, the introduced point, the force magnitudes and the force
 * vectors. A valid iteration number returns that single entry. Any other value, including the
 * default -1, gathers every stored iteration into lists and, for magnitudes and vectors, data
 * trees.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Libra.Core;
using Libra.Properties;
using Rhino.Geometry;

namespace Libra.GH_Integration
{
    public class ModelHistory : BaseComponent
    {
        public ModelHistory() : base("Model History", "ModelHistory", "Extract transformation history", ComponentCategory.Model,
            Resources.icon_model_history)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "The current model", GH_ParamAccess.item);
            // The default -1 falls outside the accepted range, so an unconnected input yields the
            // full history.
            pManager.AddIntegerParameter("Iteration", "i", "The iteration whose information I am looking for", GH_ParamAccess.item, -1);
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Force selection Rule", "ForceS", "The force(s) selection rule at the respective iteration", GH_ParamAccess.list);
            pManager.AddGenericParameter("Node placement Rule", "NodeP", "The node placement rule at the respective iteration", GH_ParamAccess.list);
            pManager.AddGenericParameter("Force indeterminacies Rule", "ForceI", "The force indeterminacies rule at the respective iteration", GH_ParamAccess.list);
            pManager.AddGenericParameter("Entropy rate", "entR", "The applied entropy rate at the respective iteration", GH_ParamAccess.list);
            pManager.AddGenericParameter("Force Set", "F", "The selected force set at the respective iteration", GH_ParamAccess.list);
            pManager.AddPointParameter("Introduced Point", "P", "The location of the introduced point at the respective iteration", GH_ParamAccess.list);
            pManager.AddGenericParameter("Force magnitudes", "N", "The selected force magnitudes at the respective iteration", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Force vectors", "V", "The force vectors at the respective iteration", GH_ParamAccess.tree);
            // The introduced points output is hidden from the viewport preview.
            pManager.HideParameter(5);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!GH_Converter.TryGetItem(DA, 0, out ModelWithDomain model))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model input is not valid.");
                return;
            }

            int i = 0;
            DA.GetData(1, ref i);

            // Iterations count from 1, so 0, negative numbers and values above the entry count
            // take the full-history branch. When PoliciesHistory is null the lifted comparison is
            // false, which also leads to the else branch, where the null check keeps the loop from
            // running.
            if (i>0 && i<=model.PoliciesHistory?.Count)
            {
                var tup = model.PoliciesHistory[i];
                DA.SetData(0, tup.Item1);
                DA.SetData(1, tup.Item2);
                DA.SetData(2, tup.Item3);
                // Outputs follow their registered order, not the tuple order: the entropy rate is
                // Item7 and the force set is Item4, while Item6 is not exposed.
                DA.SetData(3, tup.Item7);
                DA.SetData(4, tup.Item4);
                DA.SetData(5, tup.Item5);
                // Magnitudes come from the force indeterminacies rule itself; the vectors come
                // from the separate ForcesHistory, keyed by the same iteration.
                DA.SetDataList(6, tup.Item3.force_magnitudes);
                DA.SetDataList(7, model.ForcesHistory[i]);
            }
            else
            {
                var forceSelects = new List<ForceSetSelection>();
                var nodePlacements = new List<NodePlacement>();
                var forceInd = new List<ForceIndeterminacies>();
                var forceSets = new List<ForceSet>();
                var points = new List<Point3d>();
                var entropyRates = new List<EntropyRate>();
                var mags = new List<double[]>();
                var forces = new List<Coord3D[]>();

                if (model.PoliciesHistory != null)
                    foreach (var iter in model.PoliciesHistory.Keys)
                    {
                        var tup = model.PoliciesHistory[iter];
                        forceSelects.Add(tup.Item1);
                        nodePlacements.Add(tup.Item2);
                        forceInd.Add(tup.Item3);
                        forceSets.Add(tup.Item4);
                        points.Add(tup.Item5);
                        entropyRates.Add(tup.Item7);
                        mags.Add(tup.Item3.force_magnitudes);
                        forces.Add(model.ForcesHistory[iter]);
                    }

                DA.SetDataList(0, forceSelects);
                DA.SetDataList(1, nodePlacements);
                DA.SetDataList(2, forceInd);
                DA.SetDataList(3, entropyRates);
                DA.SetDataList(4, forceSets);
                DA.SetDataList(5, points);
                // Magnitudes and vectors are arrays per iteration, so they are turned into data
                // trees for the two outputs registered with tree access.
                DA.SetDataTree(6, mags.ToDataTree());
                DA.SetDataTree(7, forces.ToDataTree());
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new("2a61e8a6-8cb5-40e9-be98-10445aa17904");
    }
}
