/*
 * Exposes the parts of a model as separate Grasshopper outputs. SolveInstance converts input 0 to
 * a Model through GH_Converter and stops with an error if that fails. Otherwise it sends the
 * nodes, bars, forces and edges as flat lists, and the recorder's operation history as a data
 * tree.
 */
using System;

using Grasshopper.Kernel;

using Libra.Core;

namespace Libra.GH_Integration
{
    public class DeconstructModel : BaseComponent
    {

        public DeconstructModel()
          : base("Deconstruct Model", "DeconstructModel",
              "Deconstruct the model into its components",
              ComponentCategory.Model,
              Properties.Resources.icon_deconstruct_model)
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "The model to describe", GH_ParamAccess.item);

            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Nodes", "Nodes", "All nodes (form, topo, and force diagrams) in the model", GH_ParamAccess.list);
            pManager.AddGenericParameter("Bars", "Bars", "All bars in the form diagram", GH_ParamAccess.list);
            pManager.AddGenericParameter("Forces", "Forces", "All forces in the form diagram", GH_ParamAccess.list);
            pManager.AddGenericParameter("Edges", "Edges", "All edges in the topo and force diagrams", GH_ParamAccess.list);
            pManager.AddTextParameter("Operations", "Operations", "All operations leading to the current model", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If the conversion fails, the solve ends here and none of the five outputs is set.
            if (!GH_Converter.TryGetItem(DA, 0, out Model model))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The model input is not valid.");
                return;
            }

            DA.SetDataList(0, model.Nodes);
            DA.SetDataList(1, model.Bars);
            DA.SetDataList(2, model.Forces);
            DA.SetDataList(3, model.Edges);
            // GH_Converter.ToDataTree turns the result of PrintTree into a Grasshopper data tree,
            // matching the tree access declared for output 4.
            DA.SetDataTree(4, GH_Converter.ToDataTree(model.Recorder.PrintTree()));
        }

        /// <summary>
        /// Hidden exposure keeps the component off the Grasshopper toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this Guid in saved definitions, so it must
            // not change.
            get { return new Guid("ee228cba-0992-4946-85f6-75072d26e901"); }
        }
    }
}
