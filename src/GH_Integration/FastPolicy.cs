/*
 * Builds a transformation policy from an entropy rate and a single seed, taking every other
 * setting from random draws or fixed defaults. The seed comes from a slider drawn in the
 * component's own attributes, whose callbacks write Value and its bounds. Each solve truncates
 * Value to an int and seeds one generator. That generator and seed go to the force set selection,
 * node placement and force indeterminacies objects that make up the Policy. When the component is
 * placed with an empty first input, a value list offering convergence, stagnation and divergence
 * is wired in.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using System;
using System.Drawing;
using Libra.Core;


namespace Libra.GH_Integration
{
    /// <summary>
    /// Principal Libra component. Constructs a fast policy for navigation in the solution space.
    /// </summary>
    public class FastPolicy : BaseComponent
    {
        /// <summary>
        /// seed and eR are overwritten on each solve; constrLengths chooses between bounded and
        /// default node placement.
        /// </summary>
        int seed = 0;
        bool constrLengths = false;
        EntropyRate eR = EntropyRate.Undefined;

        public FastPolicy()
          : base("Construct Transformation Policy (fast)", "PolicyFast",
              "Construct a fast transformation policy", ComponentCategory.Transform, Properties.Resources.icon_transformation_policy_fast)
        { }

        #region UI
        /// <summary>
        /// The slider starts at 250 within 0–500, and zero digits keep its values whole.
        /// </summary>
        double MinValue = 0;
        double MaxValue = 500;
        double Value = 250;
        int noDigits = 0;

        public override void AddedToDocument(GH_Document document)
        {
            if (Params.Input[0].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();

                GH_ValueList selectionRule = new GH_ValueList();
                selectionRule.ListItems.Clear();
                // The item values -1, 0 and 1 are the integers the entropy rate input expects;
                // RemapEntropyRate turns them into the enum.
                selectionRule.ListItems.Add(new GH_ValueListItem("Convergence", "-1"));
                selectionRule.ListItems.Add(new GH_ValueListItem("Stagnation", "0"));
                selectionRule.ListItems.Add(new GH_ValueListItem("Divergence", "1"));
                selectionRule.CreateAttributes();
                selectionRule.NickName = "Entropy Rate";
                document.AddObject(selectionRule, false, int.MaxValue);
                Params.Input[0].AddSource(selectionRule);
                var b = Params.Input[0].Attributes.Pivot;
                selectionRule.Attributes.Pivot = new PointF(b.X - 180, b.Y - 11);
            }
            base.AddedToDocument(document);
        }

        public override void CreateAttributes()
        {
            // SetVal and SetMinMax are passed in as callbacks, so slider edits update the Value
            // and bounds that SolveInstance reads.
            m_attributes = new SliderUIAttributes(this, SetVal, SetMinMax, Value, MinValue, MaxValue, noDigits, "Seed number");
        }
        public void SetVal(double value)
        {
            Value = value;
        }
        public void SetMinMax(double min, double max)
        {
            MinValue = min;
            MaxValue = max;
        }
        #endregion

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Entropy Rate", "entR", "The intented entropy rate [-1: convergence, 0: stagnation, 1: divergence]", GH_ParamAccess.item);
            // A faint wire keeps the auto-created list's connection visually quiet.
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Policy", "P", "The transformation policy", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input
            int i_eR_temp;
            // Without an entropy rate no policy is produced, and the previous eR is left
            // unchanged.
            if (!DA.TryGetItem(0, out i_eR_temp))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The entropy rate has no input");
                return;
            }
            else
            {
                eR = TransformationHelper.RemapEntropyRate(i_eR_temp);
            }

            // Transformation
            seed = (int)Value;
            // Value is truncated to an int for the seed, so 249.9 gives 249, and the draws made
            // from this generator repeat for the same slider setting.
            System.Random rand = new System.Random(seed);

            int noForceSets = 1; // Number of equilibrium sets to be processed
            // Next(0, 3) excludes its upper bound, so topology is 0, 1 or 2; it is the first draw
            // and so depends only on the seed.
            int topology = rand.Next(0, 3); // Topological configuration type
            ForceSetSelection forceSetSelection = new ForceSetSelection(ForceSelectionRule.Random,
                TransformationHelper.RemapForceSetType(noForceSets),
                TransformationHelper.RemapTopologicalConfiguration(topology),
                rand,
                seed,
                false);

            NodePlacement nodesPos;
            // Bounded placement is used only when both the minimum and maximum inputs read
            // successfully; otherwise it falls back to the same default placement with distance
            // 0.25.
            if (constrLengths)
            {
                if (DA.TryGetItem(3, out double Min) && DA.TryGetItem(4, out double Max))
                    nodesPos = new NodePlacement(0.25, rand, seed, Min, Max);
                else
                {
                    nodesPos = new NodePlacement(dist: 0.25, r: rand, seed: seed);
                }
            }
            else
            {
                nodesPos = new NodePlacement(dist: 0.25, r: rand, seed: seed);
            }

            ForceIndeterminacies forceIndeterminacies = new ForceIndeterminacies(
                rand, seed);

            // The three parts share one generator and seed, and are combined with the entropy rate
            // into a single policy on the output.
            DA.SetData(0, new Policy(
                forceSObj: forceSetSelection,
                nodePObj: nodesPos,
                forceIObj: forceIndeterminacies,
                entropyRate: eR));
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("77c87891-fe05-43a9-b7e4-1b57656cc739");
            }
        }
    }
}
