using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Component that handles the automatic placement of the components necessary to build a general policy
    /// </summary>
    public class AutomaticPlacement : BaseComponent
    {

        /// <summary>
        /// Set from the active canvas each time the button fires; new objects are added to that
        /// document.
        /// </summary>
        private GH_Document GrasshopperDocument;

        // Constructor

        public AutomaticPlacement() : base("Automatic Placement", "AutomaticPlacement",
      "Automatic placement of the necessary components to construct a policy",
          ComponentCategory.Transform, GH_Exposure.quarternary, Properties.Resources.icon_automatic_placement_24x24) { }

        /// <summary>
        /// Add a "Go!" button to the document if this component does not have any input
        /// </summary>
        /// <remarks>
        /// Thanks to https://discourse.mcneel.com/t/grasshopper-automatic-layout/84568 for the code
        /// </remarks>
        /// <param name="document"></param>
        public override void AddedToDocument(GH_Document document)
        {
            // The button is created only if Go! has no source, so reloading a saved document does
            // not add a second one.
            if (Params.Input[0].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();

                GH_ButtonObject button = new GH_ButtonObject();
                button.CreateAttributes();
                document.AddObject(button, false);
                Params.Input[0].AddSource(button);

                var PivotGH = Params.Input[0].Attributes.Pivot;
                // The button is placed 141 units to the left of and 11 above input 0.
                button.Attributes.Pivot = new PointF(PivotGH.X - 141.0f, PivotGH.Y - 11.0f);
                button.Attributes.ExpireLayout();

            }
            base.AddedToDocument(document);
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Add a new set of parameters to construct a anew policy", "Go!", "Automatic placement of components", GH_ParamAccess.item);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            bool shouldSolve = false;
            // Nothing is placed unless the input is true, so the button's released state does
            // nothing.
            DA.GetData(0, ref shouldSolve);

            if (shouldSolve)
            {

                // Objects go into the active canvas's document, not the document argument given to
                // AddedToDocument.
                var canvas = Instances.ActiveCanvas;
                GrasshopperDocument = canvas.Document;

                var PivotGH = Params.Input[0].Attributes.Pivot;

                //==============================
                // Define the component
                //==============================


                // Rule Force Selection
                ConstructRuleForceSelection forceSelectionRule = new ConstructRuleForceSelection();
                // Attributes must exist before the pivot is set; each component is offset from
                // this component's input pivot.
                forceSelectionRule.CreateAttributes();
                forceSelectionRule.Attributes.Pivot = new PointF(PivotGH.X + 20f, PivotGH.Y + 120f);
                GrasshopperDocument.AddObject(forceSelectionRule, false);

                // Rule Node Placement
                ConstructNodePlacementRule nodePlacementRule = new ConstructNodePlacementRule();
                nodePlacementRule.CreateAttributes();
                nodePlacementRule.Attributes.Pivot = new PointF(PivotGH.X + 20f, PivotGH.Y + 245);
                GrasshopperDocument.AddObject(nodePlacementRule, false);



                // Rule on force location / indeterminacies
                ConstructRuleForceIndeterminacies forceIndeterminaciesRule = new ConstructRuleForceIndeterminacies();
                forceIndeterminaciesRule.CreateAttributes();
                forceIndeterminaciesRule.Attributes.Pivot = new PointF(PivotGH.X + 24f, PivotGH.Y + 355);
                GrasshopperDocument.AddObject(forceIndeterminaciesRule, false);

                // Transformation constraints
                ConstructTransformationConstraints transformationConstraints = new ConstructTransformationConstraints();
                transformationConstraints.CreateAttributes();
                transformationConstraints.Attributes.Pivot = new PointF(PivotGH.X + 3f, PivotGH.Y + 465);
                GrasshopperDocument.AddObject(transformationConstraints, false);


                // Construct policy
                ConstructPolicy policy = new ConstructPolicy();
                policy.CreateAttributes();
                policy.Attributes.Pivot = new PointF(PivotGH.X + 480f, PivotGH.Y + 295);
                GrasshopperDocument.AddObject(policy, false);

                // Inputs 1 to 3 of the policy are wired from the three rule outputs in this order;
                // input 0 keeps its own value list, and the constraint stays unwired, since no
                // policy input takes one.
                policy.Params.Input[1].AddSource(forceSelectionRule.Params.Output[0]);
                policy.Params.Input[2].AddSource(nodePlacementRule.Params.Output[0]);
                policy.Params.Input[3].AddSource(forceIndeterminaciesRule.Params.Output[0]);


                // Apply transformation 
                var applyTransformation = new ApplyTransformation();
                applyTransformation.CreateAttributes();
                applyTransformation.Attributes.Pivot = new PointF(PivotGH.X + 850.0f, PivotGH.Y + 275);
                GrasshopperDocument.AddObject(applyTransformation, false);

                // Only the policy input (3) of ApplyTransformation is wired; it is also not added
                // to the group.
                applyTransformation.Params.Input[3].AddSource(
                    policy.Params.Output[0]);

                // GH Group
                var grouplist = new List<Guid>()
                {
                    forceSelectionRule.InstanceGuid,
                    nodePlacementRule.InstanceGuid,
                    forceIndeterminaciesRule.InstanceGuid,
                    transformationConstraints.InstanceGuid,
                    policy.InstanceGuid,
                };

                foreach (var param in forceSelectionRule.Params.Input)
                {
                    foreach (var source in param.Sources)
                    {
                        grouplist.Add(source.InstanceGuid);
                    }
                }
                foreach (var param in nodePlacementRule.Params.Input)
                {
                    foreach (var source in param.Sources)
                    {
                        grouplist.Add(source.InstanceGuid);
                    }
                }

                foreach (var param in forceIndeterminaciesRule.Params.Input)
                {
                    foreach (var source in param.Sources)
                    {
                        grouplist.Add(source.InstanceGuid);
                    }
                }

                foreach (var param in transformationConstraints.Params.Input)
                {
                    foreach (var source in param.Sources)
                    {
                        grouplist.Add(source.InstanceGuid);
                    }
                }

                foreach (var param in policy.Params.Input)
                {
                    foreach (var source in param.Sources)
                    {
                        grouplist.Add(source.InstanceGuid);
                    }
                }



                // create the form generator group that contains the various components to build up a random form
                GH_Group group = new GH_Group();
                group.NickName = "Transformation Policy Parameters";
                group.Colour = Color.FromArgb(150, 255, 255, 255);
                // The group is inserted at the end of the object list.
                GrasshopperDocument.AddObject(group, false, GrasshopperDocument.ObjectCount);

                // A failure to add one member is ignored so that the rest still join the group.
                for (int i = 0; i < grouplist.Count; i++)
                {
                    try
                    {
                        group.AddObject(grouplist[i]);
                    }
                    catch
                    {

                    }
                }
                group.ExpireCaches();
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("DE968745-0462-42DE-AC62-7BB574CE0B69"); }
        }
    }
}
