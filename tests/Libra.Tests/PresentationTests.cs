/*
 * Checks the spider graph of a grown model drawn on a plane at (100, 0, 0), its rejection of an
 * input that is no model, and Fast Policy, whose slider attributes are driven by a simulated mouse
 * click rather than through a live canvas. Outputs are read after NewSolution, except after the
 * click, where the policy output is read straight away.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.GH_Integration;
using Rhino.Geometry;
using Xunit;

namespace Libra.Tests
{
    /// <summary>The spider graph of a grown model, and the fast policy with its seed slider.</summary>
    public class PresentationTests
    {

        [Fact]
        public void SpiderGraphDrawsEightAxesAndALegend()
        {
            var (doc, apply) = Definitions.Grown();
            var graph = Definitions.Add<ModelSpiderGraph>(doc, apply.Params.Output[0], Definitions.Values(doc, new Plane(new Point3d(100, 0, 0), Vector3d.ZAxis)),
                Definitions.Values(doc, 1, 0, 0, 0, 0, 0, 0, 0), Definitions.Values(doc, 0.5));
            doc.NewSolution(false);

            var model = Definitions.Output<ModelWithDomain>(apply, 0);
            Assert.Equal(4 + 8, graph.Params.Output[0].VolatileData.Count);
            // The legend has one string per axis, and the first one reports the bar count.
            Assert.Equal(8, graph.Params.Output[2].VolatileData.Count);
            Assert.Equal("# of bars: " + model.Bars.Length, Definitions.Output<string>(graph, 2));
            // Only the bar count is weighted: the metrics polygon reaches the first axis's end.
            Curve metrics = Definitions.Output<Curve>(graph, 1);
            // Half of Item2 of the bounding box properties is the expected distance from the plane
            // origin to the first axis's end.
            double radius = 0.5 * model.GetBoundingBoxProperties().Item2;
            Assert.Equal(radius, metrics.PointAtStart.DistanceTo(new Point3d(100, 0, 0)), 9);
        }

        [Fact]
        public void SpiderGraphRejectsWhatIsNoModel()
        {
            var doc = Definitions.NewDocument();
            // An integer is wired in place of a model, with the other inputs left out.
            var graph = Definitions.Add<ModelSpiderGraph>(doc, Definitions.Values(doc, 3));
            doc.NewSolution(false);
            Assert.Contains("The model input is not valid.", graph.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void FastPolicyIsAppliedAndItsSliderSetsTheSeed()
        {
            var doc = Definitions.NewDocument();
            var construct = Definitions.ConstructModel(doc, Definitions.ThreeAnchors, Definitions.ThreeLoads);
            var fast = Definitions.Add<FastPolicy>(doc);
            ((GH_ValueList)fast.Params.Input[0].Sources[0]).SelectItem(2);
            var apply = Definitions.Apply(doc, construct.Params.Output[0], 1, fast);
            doc.NewSolution(false);
            var before = Definitions.Output<Policy>(fast, 0);
            Assert.Single(Definitions.Output<ModelWithDomain>(apply, 0).PoliciesHistory);

            // A click three quarters along the slider, as the canvas hands it on.
            var attributes = (SliderUIAttributes)fast.Attributes;
            // PerformLayout computes SliderBounds, from which the click position is taken.
            attributes.PerformLayout();
            Rectangle slider = attributes.SliderBounds;
            // The click lands three quarters across the slider's width and 2 units below its top,
            // with the left button and a single click.
            attributes.RespondToMouseDown(new GH_Canvas(), new GH_CanvasMouseEvent(new PointF(slider.X + 0.75f * slider.Width, slider.Y + 2), MouseButtons.Left, 1));

            // No NewSolution runs after the click, so handling it must already recompute the
            // policy output.
            var after = Definitions.Output<Policy>(fast, 0);
            // The seed follows the click position, while the rate chosen from the list is kept.
            Assert.Equal(375, after.forceS.seedNumber);
            Assert.NotEqual(before.forceS.seedNumber, after.forceS.seedNumber);
            Assert.Equal(EntropyRate.Diverge, after.entR);
        }
    }
}
