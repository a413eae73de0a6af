/*
 * Builds Grasshopper definitions in code and wires them as a user would on the canvas. Each helper
 * adds components to a document set as the active canvas document and joins their inputs to value
 * parameters or other components' outputs. Policy needs two solves: the first lets the rule
 * components add the inputs that depend on their choices, and only then are seeds and magnitudes
 * wired. Grown chains ConstructModel, three policies and ApplyTransformation, which most tests
 * start from. Tests then solve the document and read results through Output or check balance with
 * MaxImbalance.
 */
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Libra.Core;
using Libra.GH_Integration;
using LibraHost;
using Rhino.Geometry;
using Xunit;

namespace Libra.Tests
{
    /// <summary>Builds definitions on the stand-in document, as a user wires them.</summary>
    internal static class Definitions
    {
        /// <summary>Three anchors loaded down, down and up, and four with loads in all directions.</summary>
        public static readonly Point3d[] ThreeAnchors = { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(5, 8, 0) };
        public static readonly Vector3d[] ThreeLoads = { new Vector3d(0, -1, 0), new Vector3d(0, -1, 0), new Vector3d(0, 2, 0) };
        public static readonly Point3d[] FourAnchors = { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 8, 0), new Point3d(0, 8, 0) };
        public static readonly Vector3d[] FourLoads = { new Vector3d(0, -1, 0), new Vector3d(1, -2, 0), new Vector3d(0, 2, 0), new Vector3d(-1, 1, 0) };

        public static GH_Document NewDocument()
        {
            var doc = new GH_Document();
            // Components find their document through the active canvas, so each new definition
            // must become the canvas document before any component is added.
            Instances.ActiveCanvas.Document = doc;
            return doc;
        }

        public static IGH_Param Values(GH_Document doc, params object[] values) => Host.Values(doc, values);

        /// <summary>
        /// A domain made of a single rectangle curve placed in the fifth array, with all other
        /// arrays empty.
        /// </summary>
        public static Domain Rectangle(double x0, double y0, double x1, double y1) =>
            new Domain(new Point3d[0], new Point3d[0], new LineCurve[0], new LineCurve[0], new[] { Host.Rectangle(x0, y0, x1, y1) }, new Curve[0]);

        /// <summary>
        /// Wires each non-null input to the given parameter, in order. A null entry keeps whatever
        /// source the component set up for itself, such as its own toggle or slider.
        /// </summary>
        public static T Add<T>(GH_Document doc, params IGH_Param[] inputs) where T : GH_Component, new()
        {
            var component = new T();
            doc.AddObject(component, false);
            for (int i = 0; i < inputs.Length; i++)
                if (inputs[i] != null)
                {
                    // The wire replaces what the component wired itself when it was added.
                    component.Params.Input[i].Sources.Clear();
                    component.Params.Input[i].AddSource(inputs[i]);
                }
            return component;
        }

        /// <summary>
        /// The default rectangle from (−5,−5) to (15,12) encloses every anchor given above, whose
        /// coordinates run from 0 to 10 and 0 to 8.
        /// </summary>
        public static ConstructModel ConstructModel(GH_Document doc, Point3d[] anchors, Vector3d[] vectors, Domain domain = null) =>
            Add<ConstructModel>(doc, Values(doc, anchors.Cast<object>().ToArray()), Values(doc, vectors.Cast<object>().ToArray()),
                Values(doc, domain ?? Rectangle(-5, -5, 15, 12)));

        /// <summary>
        /// Fails the test with the component's name if the output branch has no item at the given
        /// index, and then fails again if the item does not cast to T.
        /// </summary>
        public static T Output<T>(GH_Component component, int index, int item = 0)
        {
            Assert.True(component.Params.Output[index].VolatileData.Count > item, component.Name + " gave no output " + index);
            Assert.True(component.Params.Output[index].VolatileData[item].CastTo(out T value));
            return value;
        }
        /// <summary>The largest force left over at a node of the form diagram: its forces plus its bars' forces on it.</summary>
        public static double MaxImbalance(ModelWithDomain model)
        {
            double worst = 0;
            foreach (RealNumericNode node in model.NodesInFormDiagram)
            {
                Vector3d sum = new Vector3d();
                foreach (Force f in model.Forces.Where(f => f.Anchor.Id == node.Id)) sum += f.Direction * f.Magnitude;
                foreach (Bar b in model.Bars.Where(b => b.Form_a.Id == node.Id || b.Form_b.Id == node.Id))
                {
                    // The away vector points from the bar's other end to this node. A bar in
                    // compression pushes along it and a bar in tension pulls against it. For
                    // example, a node at (0,0) with a compression bar of magnitude 3 to (10,0)
                    // gets (−3,0).
                    Vector3d away = node.Coord - (b.Form_a.Id == node.Id ? b.Form_b : b.Form_a).Coord;
                    away.Unitize();
                    sum += away * (b.IsInCompression ? b.ForceMagnitude : -b.ForceMagnitude);
                }
                worst = System.Math.Max(worst, sum.Length);
            }
            return worst;
        }

        /// <summary>
        /// The rule components and a policy for the given entropy rate (-1, 0, 1), with the inputs
        /// their rules ask for on the first solve.
        /// </summary>
        public static ConstructPolicy Policy(GH_Document doc, int entropy, int forceSelection = 0, int type = 0, int config = 0, int seed = 1,
            int nodeRule = 0, object nodeValue = null, double clearance = 0.025, int indeterminacies = 0, params double[] magnitudes)
        {
            // Each rule component wires value lists to its inputs when added. The casts reach
            // those lists to pick items by index.
            var forceS = Add<ConstructRuleForceSelection>(doc);
            ((GH_ValueList)forceS.Params.Input[0].Sources[0]).SelectItem(forceSelection);
            ((GH_ValueList)forceS.Params.Input[1].Sources[0]).SelectItem(type);
            ((GH_ValueList)forceS.Params.Input[2].Sources[0]).SelectItem(config);
            var nodeP = Add<ConstructNodePlacementRule>(doc);
            ((GH_ValueList)nodeP.Params.Input[0].Sources[0]).SelectItem(nodeRule);
            // The clearance input's own source is cleared first, so the given value is its only
            // source.
            nodeP.Params.Input[1].Sources.Clear();
            nodeP.Params.Input[1].AddSource(Values(doc, clearance));
            var forceI = Add<ConstructRuleForceIndeterminacies>(doc);
            ((GH_ValueList)forceI.Params.Input[0].Sources[0]).SelectItem(indeterminacies);
            var policy = Add<ConstructPolicy>(doc, null, forceS.Params.Output[0], nodeP.Params.Output[0], forceI.Params.Output[0]);
            ((GH_ValueList)policy.Params.Input[0].Sources[0]).SelectItem(entropy + 1);
            // Solving here lets the rules add the extra inputs wired below. Without this solve,
            // input 2 of the node rule and inputs 1 and 2 of the indeterminacy rule would not yet
            // exist.
            doc.NewSolution(false);
            // A fifth input appears only for some selections, so the seed is wired only when it
            // exists.
            if (forceS.Params.Input.Count > 4) forceS.Params.Input[4].AddSource(Values(doc, seed));
            nodeP.Params.Input[2].AddSource(Values(doc, nodeValue ?? seed));
            // With no indeterminacies, the rule takes a seed and the number 5.0. Otherwise it
            // takes the list of magnitudes.
            if (indeterminacies == 0)
            {
                forceI.Params.Input[1].AddSource(Values(doc, seed));
                forceI.Params.Input[2].AddSource(Values(doc, 5.0));
            }
            else forceI.Params.Input[1].AddSource(Values(doc, magnitudes.Cast<object>().ToArray()));
            return policy;
        }

        /// <summary>The four anchors grown by the given steps of converge (binomial), stagnate and diverge.</summary>
        public static (GH_Document Doc, ApplyTransformation Apply) Grown(int steps = 3)
        {
            var doc = NewDocument();
            var construct = ConstructModel(doc, FourAnchors, FourLoads);
            // Converge is the binomial type (type 1); stagnate and diverge keep type 0. All three
            // policies feed one ApplyTransformation.
            return (doc, Apply(doc, construct.Params.Output[0], steps, Policy(doc, -1, type: 1), Policy(doc, 0), Policy(doc, 1)));
        }

        /// <summary>Apply Transformation on the model with the policies, run on, for the iterations given.</summary>
        public static ApplyTransformation Apply(GH_Document doc, IGH_Param model, int iterations, params GH_Component[] policies)
        {
            var apply = Add<ApplyTransformation>(doc);
            ((GH_BooleanToggle)apply.Params.Input[0].Sources[0]).Value = true;
            ((GH_NumberSlider)apply.Params.Input[1].Sources[0]).SetSliderValue(iterations);
            apply.Params.Input[2].AddSource(model);
            // Every policy joins the same input 3, as several wires into one parameter.
            foreach (var p in policies) apply.Params.Input[3].AddSource(p.Params.Output[0]);
            return apply;
        }
    }
}
