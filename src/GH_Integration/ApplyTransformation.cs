/*
 * Grasshopper component that, when its Execute flag is true, applies a sequence of transformation
 * policies to a new model built from the input model and outputs that model. SolveInstance reads
 * the flag, then the iteration count (as an integer, or else as text), then the model, then the
 * policy list. It trims or pads the policy list to the iteration count. Each policy then goes
 * through force set selection, TransformationHelper.GetFinalPolicy, and the model's history and
 * transformation methods. AddedToDocument wires a toggle and a 1 to 10 slider to the first two
 * inputs when they are unconnected. The shared painter is rebuilt from whichever model is output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.Properties;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra.Factorization;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Libra.GH_Integration
{
    public class ApplyTransformation : BaseComponent
    {
        public ApplyTransformation()
          : base("Apply Transformation Policy", "Transform", "Apply transformation policy onto an interim model",
              ComponentCategory.Transform, Resources.icon_apply_transformation)
        {

        }
        /// <summary>
        /// Each block runs only when its input has no source, so inputs that are already wired are
        /// left alone.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            if (Params.Input[0].SourceCount == 0)
            {
                // Layout is recomputed first so the input pivot read below reflects this
                // component's current position before the new source is placed relative to it.
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                var boolComp = new GH_BooleanToggle();
                document.AddObject(boolComp, false, int.MaxValue);
                Params.Input[0].AddSource(boolComp);
                var sourcePivot = Params.Input[0].Attributes.Pivot;
                // Places the toggle 160 units left of and 11 units above the Execute input grip.
                boolComp.Attributes.Pivot = new PointF(sourcePivot.X - 160, sourcePivot.Y - 11);
            }
            if (Params.Input[1].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                // An integer slider from 1 to 10 starting at 1 matches the Iterations input's
                // registered default of 1.
                var intValue = new GH_NumberSlider();
                intValue.CreateAttributes();
                document.AddObject(intValue, false, int.MaxValue);
                Params.Input[1].AddSource(intValue);
                intValue.Slider.Minimum = 1;
                intValue.Slider.Maximum = 10;
                intValue.Slider.DecimalPlaces = 0;
                intValue.SetSliderValue(1);
                var sourcePivot = Params.Input[1].Attributes.Pivot;
                intValue.Attributes.Pivot = new PointF(sourcePivot.X - 235, sourcePivot.Y - 10);
            }


            base.AddedToDocument(document);
        }
        #region IO
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Execute", "run", "Press the button to execute the recursive transformation", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Iterations", "iter", "Number of iterations to transform the model for", GH_ParamAccess.item, 1);
            pManager.AddGenericParameter("Model", "M", "A model object", GH_ParamAccess.item);
            pManager.AddGenericParameter("Policy", "P", "The transformation policy", GH_ParamAccess.list);

            // Only Iterations is optional; the other three inputs must carry data.
            pManager[1].Optional = true;
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[1].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[2].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[3].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "Transformed model", GH_ParamAccess.item);
        }
        #endregion

        #region
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // GetData's result is not checked, so an unreadable Execute value leaves tool false
            // and the component takes the empty-output branch.
            bool tool = false;
            // This stays null when neither the integer read nor the text read succeeds. Every
            // count comparison further down is then false, so no policy is selected and no
            // transformation is applied.
            int? iterations = null;

            // READ INPUTS
            DA.GetData(0, ref tool);
            int? numOfIterations;
            ModelWithDomain model;

            if (GH_Converter.TryGetItem(DA, 1, out numOfIterations))
            {
                // A null or negative count fails this lifted comparison and is reported as an
                // error.
                if (numOfIterations >= 0)
                    iterations = numOfIterations.Value;
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The number of iterations is not valid.");
                    return;
                }
            }
            else
            {
                // Fallback when the item does not convert to int?: the item is read as text and
                // parsed.
                if (GH_Converter.TryGetItem(DA, 1, out string iterationsText))
                {
                    // The parse result is ignored, so text that does not parse leaves intNumiter
                    // at 0; for example "abc" gives zero iterations rather than an error.
                    int.TryParse(iterationsText, out int intNumiter);
                    if (intNumiter >= 0)
                        iterations = intNumiter;
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The number of iterations is not valid.");
                        return;
                    }
                }
            }

            // The model is required on both branches, so a missing model stops the solve before
            // the Execute flag is considered.
            if (!GH_Converter.TryGetItem(DA, 2, out model))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The model input is not valid.");
                return;
            }

            if (tool)
            {
                // READ INPUTS SPECIFIC TO APPLYING TRANSFORMATION POLICY
                List<Policy> policies;
                // A missing policy list ends the solve without a message and leaves the output
                // unset.
                if (!GH_Converter.TryGetList(DA, 3, out policies))
                    return;

                List<Policy> policiesToImplement = new List<Policy>();

                // Transformations are applied to this new ModelWithDomain built from the input,
                // and it is the object that gets output.
                ModelWithDomain workingModel = new ModelWithDomain(model);

                // Matches the policy list to the iteration count. Equal lengths use the list as
                // is. A shorter list is replaced by iterations copies of its first policy (2
                // policies with 5 iterations gives five copies of policies[0]). A longer list
                // keeps only its first iterations entries (4 policies with 2 iterations keeps the
                // first two).
                if (policies.Count == iterations)
                    policiesToImplement = policies;

                else if (policies.Count < iterations)
                {
                    for (int i = 0; i < iterations; i++)
                    {
                        policiesToImplement.Add(new Policy(policies[0].forceS, policies[0].nodeP, policies[0].forceI, policies[0].entR));
                    }
                }
                else if (policies.Count > iterations)
                {
                    policiesToImplement = policies.GetRange(0, iterations.Value);
                }

                foreach (Policy policy in policiesToImplement)
                {
                    // Fresh selection, placement and indeterminacy objects are built from each
                    // policy's own settings on every pass.
                    ForceSetSelection fSelection = new ForceSetSelection(policy.forceS);
                    NodePlacement nPlacement = new NodePlacement(policy.nodeP);
                    ForceIndeterminacies fIndeterminacies = new ForceIndeterminacies(policy.forceI);

                    // The loop ends early once the working model has no temp forces left, even if
                    // policies remain.
                    if (workingModel.Temp.Count > 0)
                    {
                        var allForceSets = fSelection.GetForceSets(workingModel);
                        if (allForceSets.Count > 0)
                        {
                            // Picks one force set, a point and an entropy rate from the candidates
                            // under the node placement and requested entropy rate. A null result
                            // stops all further iterations with a warning.
                            var final = TransformationHelper.GetFinalPolicy(workingModel, allForceSets, nPlacement, policy.entR, true, 20);
                            if (final != null)
                            {
                                var forceSet = final.Item1;
                                var point = final.Item2;
                                var entRate = final.Item3;
                                // The selection object is updated with the chosen set, its type
                                // and its configuration before it is recorded, so the history
                                // stores what is actually applied.
                                fSelection.forceSet = forceSet;
                                fSelection.forceSetType = forceSet.Type;
                                fSelection.topologicalConfiguration = forceSet.Configuration;
                                // History records both the requested rate policy.entR and the
                                // resolved entRate, and it is written before the transformation
                                // changes the model.
                                workingModel.UpdatePoliciesHistory(fSelection, nPlacement, fIndeterminacies, forceSet, point, policy.entR, entRate);
                                workingModel.ApplyTransformation(forceSet, point, entRate, fIndeterminacies.force_magnitudes);
                            }
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "There is no policy that can be built for the defined rules.");
                                break;
                            }
                        }
                        else
                        {
                            // Reached when temp forces exist but the selection rules yield no
                            // candidate set; the remaining policies are skipped.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, workingModel.Temp.Count + " temp forces exist. For the defined topological configuration no set of forces can be created.");
                            break;
                        }
                    }
                    else
                        break;
                }
                // SET OUTPUTS
                DA.SetData(0, workingModel);
                // The painter is initialized and then given the transformed model.
                painter.Init();
                painter.BuildModel(workingModel);
            }
            else
            {
                // SET OUTPUTS
                DA.SetData(0, new ModelWithDomain());

                painter.Init();
                painter.BuildModel(new ModelWithDomain());
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Grasshopper identifies this component type in saved documents by this fixed GUID, so it
        /// must stay unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("8c497ac8-c11a-4b9b-92f8-e3793c21ac74");

        #endregion
    }
}
