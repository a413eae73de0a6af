/*
 * Grows models with Apply Transformation Policy and checks them, step by step and whole, through
 * Model Undo, Model History and Visualize Transformations. FiveSteps builds a four-anchor model
 * and five policies in one document and solves it; Undo adds a Model Undo to that same document
 * and solves again, so several undone models can be read from one grown one. Other tests check how
 * Apply handles a policy that cannot be placed, user-given node positions and magnitudes, a
 * switched-off run, fewer policies than iterations and a negative iteration count.
 */
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.GH_Integration;
using Rhino.Display;
using Rhino.Geometry;
using Xunit;

namespace Libra.Tests
{
    /// <summary>Apply Transformation Policy, and the history read back from what it grew.</summary>
    public class TransformationTests
    {

        /// <summary>Five steps: binomial converge, monomial stagnate, monomial diverge, binomial stagnate, binomial diverge.</summary>
        private static (GH_Document Doc, ConstructModel Construct, ApplyTransformation Apply) FiveSteps(int seed = 1)
        {
            var doc = Definitions.NewDocument();
            var construct = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads);
            // The pairs are (rate, type) in the order of the summary above, each policy sharing
            // the same seed.
            var policies = new[] { (-1, 1), (0, 0), (1, 0), (0, 1), (1, 1) }
                .Select(p => (GH_Component)Definitions.Policy(doc, p.Item1, type: p.Item2, seed: seed)).ToArray();
            var apply = Definitions.Apply(doc, construct.Params.Output[0], 5, policies);
            doc.NewSolution(false);
            return (doc, construct, apply);
        }

        private static ModelWithDomain Undo(GH_Document doc, ApplyTransformation apply, int steps)
        {
            // Each call adds another Model Undo to the shared document and solves it; steps is how
            // many recorded steps are removed.
            var undo = Definitions.Add<ModelUndo>(doc, apply.Params.Output[0], Definitions.Values(doc, steps));
            doc.NewSolution(false);
            return Definitions.Output<ModelWithDomain>(undo, 0);
        }

        [Fact]
        public void FiveStepsOfMixedRatesKeepEveryNodeInEquilibrium()
        {
            var (doc, construct, apply) = FiveSteps();
            var grown = Definitions.Output<ModelWithDomain>(apply, 0);
            Assert.Equal(5, grown.PoliciesHistory.Count);
            Assert.Equal(8, grown.Bars.Length);
            // Step by step, through Model Undo: each step keeps equilibrium and changes the number
            // of interim forces as its applied rate says.
            var models = Enumerable.Range(0, 6).Select(k => Undo(doc, apply, 5 - k)).ToList();
            for (int step = 1; step <= 5; step++)
            {
                // MaxImbalance must stay below 1e-9 at every intermediate model, not only the
                // last.
                Assert.True(Definitions.MaxImbalance(models[step]) < 1e-9);
                // The applied rate, cast to int and lowered by one, is the expected change in the
                // number of interim forces from the previous step.
                int change = (int)grown.PoliciesHistory[step].Item7 - 1;
                Assert.Equal(models[step - 1].Temp.Count + change, models[step].Temp.Count);
            }
            // Undo of all steps gives back the constructed model.
            var initial = Definitions.Output<ModelWithDomain>(construct, 0);
            Assert.Empty(models[0].Bars);
            Assert.Equal(initial.Temp.Count, models[0].Temp.Count);
            Assert.Equal(initial.NodesInFormDiagram.Select(n => n.Coord), models[0].NodesInFormDiagram.Select(n => n.Coord));
        }

        [Fact]
        public void TheSameSeedGrowsTheSameModel()
        {
            var first = Definitions.Output<ModelWithDomain>(FiveSteps(3).Apply, 0);
            var second = Definitions.Output<ModelWithDomain>(FiveSteps(3).Apply, 0);
            // Two separate documents grown with seed 3 must record the same node positions (Item5)
            // at every step.
            Assert.Equal(first.PoliciesHistory.Values.Select(h => h.Item5), second.PoliciesHistory.Values.Select(h => h.Item5));
        }

        [Fact]
        public void APolicyThatCannotBePlacedLeavesTheModelUnchanged()
        {
            var doc = Definitions.NewDocument();
            var construct = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads);
            // No point of the domain is 1000 away from the model's nodes.
            var apply = Definitions.Apply(doc, construct.Params.Output[0], 1, Definitions.Policy(doc, 1, clearance: 1000));
            doc.NewSolution(false);
            var result = Definitions.Output<ModelWithDomain>(apply, 0);
            // The failed placement records no step, keeps one interim force per anchor, and warns
            // rather than raising an error.
            Assert.Empty(result.PoliciesHistory);
            Assert.Equal(Definitions.FourAnchors.Length, result.Temp.Count);
            Assert.Contains("There is no policy that can be built for the defined rules.", apply.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void AUserPointAndUserMagnitudesPlaceTheNodeAndLoadTheBar()
        {
            var doc = Definitions.NewDocument();
            var construct = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads);
            // Node rule 2 takes the point (3, 3, 0) as the new node; indeterminacy rule 1 takes
            // the magnitudes 2, 0 and 0.
            var policy = Definitions.Policy(doc, 1, nodeRule: 2, nodeValue: new Point3d(3, 3, 0), indeterminacies: 1, magnitudes: new[] { 2.0, 0, 0 });
            var apply = Definitions.Apply(doc, construct.Params.Output[0], 1, policy);
            doc.NewSolution(false);
            var grown = Definitions.Output<ModelWithDomain>(apply, 0);
            // Item5 of the history records where the node was placed.
            Assert.Equal(new Point3d(3, 3, 0), grown.PoliciesHistory[1].Item5);
            Bar bar = grown.Bars.Single();
            Assert.True(bar.IsInCompression);
            // The single bar carries the given magnitude 2 in compression, and the nodes stay in
            // equilibrium.
            Assert.Equal(2, bar.ForceMagnitude, 9);
            Assert.True(Definitions.MaxImbalance(grown) < 1e-9);
        }

        [Fact]
        public void ATParameterPlacesTheNodeAlongTheLineOfAStagnatingForce()
        {
            var doc = Definitions.NewDocument();
            var construct = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads);
            // Node rule 1 takes 0.25 as a t parameter along the stagnating force's line.
            var apply = Definitions.Apply(doc, construct.Params.Output[0], 1, Definitions.Policy(doc, 0, nodeRule: 1, nodeValue: 0.25));
            doc.NewSolution(false);
            var step = Definitions.Output<ModelWithDomain>(apply, 0).PoliciesHistory[1];
            Assert.Equal(EntropyRate.Stagnate, step.Item7);
            Vector3d force = step.Item4.Force1.Direction;
            Vector3d toNode = step.Item5 - step.Item4.Point1.Coord;
            // A zero cross product between the force direction and the vector from the force's
            // point to the new node means the node lies on the force's line.
            Assert.Equal(0, Vector3d.CrossProduct(force, toNode).Length, 9);
        }

        [Fact]
        public void RunOffGivesAnEmptyModel()
        {
            var doc = Definitions.NewDocument();
            var construct = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads);
            var apply = Definitions.Apply(doc, construct.Params.Output[0], 1, Definitions.Policy(doc, 1));
            ((GH_BooleanToggle)apply.Params.Input[0].Sources[0]).Value = false;
            doc.NewSolution(false);
            Assert.Empty(Definitions.Output<ModelWithDomain>(apply, 0).Forces);
        }

        [Fact]
        public void FewerPoliciesThanIterationsRepeatTheFirst()
        {
            var doc = Definitions.NewDocument();
            var construct = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads);
            var apply = Definitions.Apply(doc, construct.Params.Output[0], 3, Definitions.Policy(doc, 1), Definitions.Policy(doc, 0));
            doc.NewSolution(false);
            var grown = Definitions.Output<ModelWithDomain>(apply, 0);
            // Three iterations with two policies: every recorded step carries the first policy's
            // rate in Item6, none the second's.
            Assert.All(grown.PoliciesHistory.Values, h => Assert.Equal(EntropyRate.Diverge, h.Item6));
            Assert.Equal(3, grown.PoliciesHistory.Count);
        }

        [Fact]
        public void ANegativeIterationCountIsRejected()
        {
            var doc = Definitions.NewDocument();
            var construct = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads);
            var apply = Definitions.Apply(doc, construct.Params.Output[0], 1, Definitions.Policy(doc, 1));
            apply.Params.Input[1].Sources.Clear();
            // The helper's iteration source is replaced with -1.
            apply.Params.Input[1].AddSource(Definitions.Values(doc, -1));
            doc.NewSolution(false);
            Assert.Contains("The number of iterations is not valid.", apply.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void ModelHistoryReadsOneStepAndAllSteps()
        {
            var (doc, _, apply) = FiveSteps();
            var one = Definitions.Add<ModelHistory>(doc, apply.Params.Output[0], Definitions.Values(doc, 2));
            var all = Definitions.Add<ModelHistory>(doc, apply.Params.Output[0]);
            doc.NewSolution(false);
            // Step 2 is the second policy, monomial stagnate, so output 3 reads Stagnate.
            Assert.Equal(EntropyRate.Stagnate, Definitions.Output<EntropyRate>(one, 3));
            // With no step wired, output 5 holds one item per recorded step.
            Assert.Equal(5, all.Params.Output[5].VolatileData.Count);
            Assert.Equal(10, one.Params.Output[7].VolatileData.Count);
        }

        [Fact]
        public void ModelHistoryOfOneStepGivesTheAppliedRate()
        {
            var doc = Definitions.NewDocument();
            var construct = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads);
            // A monomial set cannot converge: another rate is applied.
            var apply = Definitions.Apply(doc, construct.Params.Output[0], 1, Definitions.Policy(doc, -1));
            var one = Definitions.Add<ModelHistory>(doc, apply.Params.Output[0], Definitions.Values(doc, 1));
            var all = Definitions.Add<ModelHistory>(doc, apply.Params.Output[0]);
            doc.NewSolution(false);
            // Output 3 of step 1 is the rate actually applied, so it differs from the requested
            // converge and matches what the all-steps component reports.
            Assert.NotEqual(EntropyRate.Converge, Definitions.Output<EntropyRate>(one, 3));
            Assert.Equal(Definitions.Output<EntropyRate>(all, 3), Definitions.Output<EntropyRate>(one, 3));
        }

        [Fact]
        public void VisualizeTransformationsDrawsAStep()
        {
            var (doc, _, apply) = FiveSteps();
            var visualize = Definitions.Add<VisualizeTransformations>(doc, apply.Params.Output[0]);
            ((GH_NumberSlider)visualize.Params.Input[1].Sources[0]).SetSliderValue(3);
            ((GH_NumberSlider)visualize.Params.Input[2].Sources[0]).SetSliderValue(0.5m);
            doc.NewSolution(false);
            var pipeline = new DisplayPipeline();
            visualize.DrawViewportWires(new GH_PreviewArgs(pipeline));
            // The recorded calls must include at least one line and one arrowhead for the step.
            Assert.Contains(pipeline.Drawn, d => d.Call == "DrawLine");
            Assert.Contains(pipeline.Drawn, d => d.Call == "DrawArrowHead");

            // A step past the recorded ones is reported; a zero radius draws the step without discs.

            ((GH_NumberSlider)visualize.Params.Input[1].Sources[0]).SetSliderValue(6);
            doc.NewSolution(false);
            Assert.Contains("The step input exceeds the transformation steps.", visualize.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            ((GH_NumberSlider)visualize.Params.Input[1].Sources[0]).SetSliderValue(3);
            ((GH_NumberSlider)visualize.Params.Input[3].Sources[0]).SetSliderValue(0);

            doc.NewSolution(false);
            // Going back to step 3 clears the earlier error, since no error message remains after
            // this solution.
            Assert.Empty(visualize.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }
    }
}
