/*
 * Produces a copy of a model with its last few transformation steps undone. A step count of zero
 * or less returns a plain copy. Otherwise the model is rebuilt from its initial state by replaying
 * the earlier history entries. Either result is written to the output and passed to the painter.
 */
using System;
using Grasshopper.Kernel;
using Libra.Core;
using Libra.Properties;

namespace Libra.GH_Integration
{
    public class ModelUndo : BaseComponent
    {
        public ModelUndo() : base("Model Undo", "UndoModel", "Undo transformations on model", ComponentCategory.Model,
            Resources.icon_undo_model)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "The model to undo", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Step", "S", "The number of steps to undo", GH_ParamAccess.item);

            pManager[1].Optional = true;
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "The updated model (or just a copy of it if S=0)", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!GH_Converter.TryGetItem(DA, 0, out ModelWithDomain model))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model input is not valid.");
                return;
            }

            int step = 0;
            // The step may arrive as an integer or as text; text that does not parse, or a missing
            // input, leaves the step at 0.
            if (GH_Converter.TryGetItem(DA, 1, out int untyped))
            {
                step = untyped;
            }
            else if (GH_Converter.TryGetItem(DA, 1, out string num))
            {
                _ = int.TryParse(num, out step);
            }
            var modelOut = new ModelWithDomain(model);

            if (step <= 0)
            {
                DA.SetData(0, modelOut);
                // The painter is re-initialised before it is built from the output model; the
                // other branch does the same.
                this.painter.Init();
                this.painter.BuildModel(modelOut);
            }
            else
            {
                // Both the rebuilt model and its InitialModel are new instances made from the
                // input's initial state.
                var modelDefault = new ModelWithDomain(modelOut.InitialModel);
                modelDefault.InitialModel = new ModelWithDomain(modelOut.InitialModel);
                // Replays iterations 1 through Count minus step; for example, 5 stored steps and S
                // = 2 replay iterations 1 to 3. If S reaches or exceeds the count, the loop does
                // not run and the initial model is returned.
                var lookUntil = (modelOut.PoliciesHistory.Count - step);
                for (int i = 1; i < lookUntil + 1; i++)
                {
                    // Each replayed iteration records its policies, saves rebuild info from that
                    // iteration's forces, then updates the model with those forces, the force set
                    // and the introduced point.
                    modelDefault.UpdatePoliciesHistory(modelOut.PoliciesHistory[i].Item1, modelOut.PoliciesHistory[i].Item2,
                        modelOut.PoliciesHistory[i].Item3, modelOut.PoliciesHistory[i].Item4, modelOut.PoliciesHistory[i].Item5,
                         modelOut.PoliciesHistory[i].Item6, modelOut.PoliciesHistory[i].Item7);
                    modelDefault.SaveRebuildInfo(modelOut.ForcesHistory[i]);
                    modelDefault.UpdateModel(modelOut.ForcesHistory[i], modelOut.PoliciesHistory[i].Item4, modelOut.PoliciesHistory[i].Item5);
                }

                DA.SetData(0, modelDefault);
                this.painter.Init();
                this.painter.BuildModel(modelDefault);
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new("75947463-1e2d-454a-90d8-f276ef56d6ff");
    }
}
