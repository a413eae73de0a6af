/*
 * Exercises the components that read, select, draw and measure a model, and those that build rules
 * and policies, each inside a fresh in-memory document. Models come from two helpers: Constructed
 * returns a three-anchor model's output parameter unsolved, and Definitions.Grown returns a
 * document with an Apply component, so each test wires its component to that output, calls
 * NewSolution and reads outputs by index. Invalid inputs are checked through the runtime messages
 * a component raises at error or warning level, and drawing through a display pipeline that
 * records its calls by name.
 */
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.GH_Integration;
using Rhino.Display;
using Rhino.Geometry;
using Xunit;

namespace Libra.Tests
{
    /// <summary>The components that read, select and show a model, and the rule components.</summary>
    public class JobTests
    {

        /// <summary>
        /// Returns the document and the Construct Model output without solving, so callers can add
        /// their components before the first NewSolution.
        /// </summary>
        private static (GH_Document Doc, IGH_Param Model) Constructed()
        {
            var doc = Definitions.NewDocument();
            return (doc, Definitions.ConstructModel(doc, Definitions.ThreeAnchors, Definitions.ThreeLoads).Params.Output[0]);
        }

        [Fact]
        public void DeconstructModelListsTheElements()
        {
            var (doc, model) = Constructed();
            var deconstruct = Definitions.Add<DeconstructModel>(doc, model);
            doc.NewSolution(false);
            // The node at infinity, three anchors and their four force-diagram nodes; two forces an anchor.
            Assert.Equal(8, deconstruct.Params.Output[0].VolatileData.Count);
            Assert.Equal(6, deconstruct.Params.Output[2].VolatileData.Count);
            Assert.NotEmpty(deconstruct.Params.Output[4].VolatileData);
        }

        [Fact]
        public void SelectForceBrowsesTheInterimForcesAndRejectsOtherNumbers()
        {
            var (doc, model) = Constructed();
            // The identifier is a number in [0, 1] over the interim forces, as the error message
            // states; 1.0 is expected to pick the last one and 1.5 to be rejected.
            var last = Definitions.Add<SelectForce>(doc, model, Definitions.Values(doc, 1.0));
            var wrong = Definitions.Add<SelectForce>(doc, model, Definitions.Values(doc, 1.5));
            doc.NewSolution(false);
            Assert.Equal(new Vector3d(0, -1, 0), Definitions.Output<Vector3d>(last, 3));
            Assert.Equal(2, Definitions.Output<double>(last, 4));
            Assert.Contains("The identifier input is a double that is not comprised between 0 and 1", wrong.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            // An empty ModelWithDomain has no interim forces, which gives its own error even with
            // a valid identifier of 0.5.
            var none = Definitions.Add<SelectForce>(doc, Definitions.Values(doc, new ModelWithDomain()), Definitions.Values(doc, 0.5));
            doc.NewSolution(false);
            Assert.Contains("The model holds no interim forces to select.", none.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void SelectBarFindsABarByNameAndRejectsAnUnknownName()
        {
            var (doc, apply) = Definitions.Grown();
            var model = apply.Params.Output[0];
            doc.NewSolution(false);
            Bar bar = Definitions.Output<ModelWithDomain>(apply, 0).Bars[0];
            var byName = Definitions.Add<SelectBar>(doc, model, Definitions.Values(doc, bar.Name));
            // "99-98" is expected to name no bar of the grown model, and an unknown name gives
            // only a warning, not an error.
            var unknown = Definitions.Add<SelectBar>(doc, model, Definitions.Values(doc, "99-98"));
            doc.NewSolution(false);
            Assert.Equal(bar.Length, Definitions.Output<double>(byName, 3), 9);
            // Output 4 is the signed force, positive for a bar in compression and negative for one
            // in tension, compared to 9 places.
            Assert.Equal(bar.IsInCompression ? bar.ForceMagnitude : -bar.ForceMagnitude, Definitions.Output<double>(byName, 4), 9);
            Assert.Contains("The string identifier input does not correspond to an existing bar in the model", unknown.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void ModelGeometryGivesForcesBarsAndMirroredNodes()
        {
            var (doc, apply) = Definitions.Grown();
            var model = apply.Params.Output[0];
            var plain = Definitions.Add<ModelGeometry>(doc, model);
            // The plane has origin (20, 0, 0) and normal along X, so it mirrors across x = 20.
            var mirrored = Definitions.Add<ModelGeometry>(doc, model, Definitions.Values(doc, new Plane(new Point3d(20, 0, 0), Vector3d.XAxis)));
            doc.NewSolution(false);
            var grown = Definitions.Output<ModelWithDomain>(apply, 0);
            // Outputs 2 and 3 share the bars between them, so their counts add up to the model's
            // bar count.
            int bars = plain.Params.Output[2].VolatileData.Count + plain.Params.Output[3].VolatileData.Count;
            Assert.Equal(grown.Bars.Length, bars);
            Assert.Equal(grown.Temp.Count, plain.Params.Output[1].VolatileData.Count);
            // Output 4 doubles when a plane is given, matching the plain nodes plus one mirrored
            // copy each.
            Assert.Equal(2 * plain.Params.Output[4].VolatileData.Count, mirrored.Params.Output[4].VolatileData.Count);
        }

        [Fact]
        public void ModelTopologyGivesTheConnectivityOfBarsAndForces()
        {
            var (doc, apply) = Definitions.Grown();
            var model = apply.Params.Output[0];
            var topology = Definitions.Add<ModelTopology>(doc, model);
            var matrix = Definitions.Add<ModelTopologyAsMatrix>(doc, model);
            doc.NewSolution(false);
            int vertices = topology.Params.Output[0].VolatileData.Count;
            var adjacency = Definitions.Output<Matrix>(topology, 4);
            // The adjacency matrix has one row per vertex of output 0.
            Assert.Equal(vertices, adjacency.RowCount);
            // Both components must agree: the matrix component's string equals the topology
            // matrix's ToString, and its matrix has one column per item of the topology's output
            // 1.
            Assert.Equal(adjacency.ToString(), Definitions.Output<string>(matrix, 2));
            Assert.Equal(topology.Params.Output[1].VolatileData.Count, Definitions.Output<Matrix>(matrix, 1).ColumnCount);
        }

        [Fact]
        public void ModelMetricsCountsTheGrownModel()
        {
            var (doc, apply) = Definitions.Grown();
            var metrics = Definitions.Add<ModelMetrics>(doc, apply.Params.Output[0]);
            doc.NewSolution(false);
            var grown = Definitions.Output<ModelWithDomain>(apply, 0);
            Assert.Equal(grown.Bars.Length, Definitions.Output<int>(metrics, 2));
            Assert.Equal(grown.Temp.Count, Definitions.Output<int>(metrics, 5));
            Assert.True(Definitions.Output<double>(metrics, 10) > 0);
        }

        [Fact]
        public void ConvexHullOfASquareWithAnInnerPoint()
        {
            var doc = Definitions.NewDocument();
            var hull = Definitions.Add<ConvexHull2D>(doc, Definitions.Values(doc, new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(2, 1, 0), new Point3d(4, 4, 0), new Point3d(0, 4, 0)));
            doc.NewSolution(false);
            // The square from (0,0) to (4,4) has area 16; (2, 1) is interior, so a hull that kept
            // it as a vertex would enclose less.
            Assert.Equal(16, AreaMassProperties.Compute(Definitions.Output<Curve>(hull, 0)).Area, 9);
            // (1, 0.0009) sorts first, by its nearness at an angle within the tolerance, but lies
            // inside the triangle of the other three.
            var nearTie = Definitions.Add<ConvexHull2D>(doc, Definitions.Values(doc, new Point3d(0, 0, 0), new Point3d(100, 0.01, 0), new Point3d(1, 0.0009, 0), new Point3d(50, 50, 0)));
            doc.NewSolution(false);
            // The hull should be the triangle (0,0), (100,0.01), (50,50): half of 100 x 50 - 0.01
            // x 50 = 4999.5 gives 2499.75; keeping (1, 0.0009) would cut a notch and lower the
            // area.
            Assert.Equal(2499.75, AreaMassProperties.Compute(Definitions.Output<Curve>(nearTie, 0)).Area, 6);
        }

        [Fact]
        public void ExtractGraphFromSegmentsGivesPositionsAndForces()
        {
            var doc = Definitions.NewDocument();
            var segments = new[] { new Line(new Point3d(0, 0, 0), new Point3d(4, 0, 0)), new Line(new Point3d(4, 0, 0), new Point3d(2, 3, 0)),
                new Line(new Point3d(2, 3, 0), new Point3d(0, 0, 0)), new Line(new Point3d(2, 3, 0), new Point3d(2, 6, 0)) };
            var extract = Definitions.Add<ExtractGraphFromSegments>(doc, Definitions.Values(doc, segments.Cast<object>().ToArray()));
            doc.NewSolution(false);
            // Items returns one output's items as plain objects, so they compare directly with
            // points and integers.
            object[] Items(int output) => extract.Params.Output[output].VolatileData.Select(g => g.ScriptVariable()).ToArray();
            // The triangle's three vertices and edges; the fourth segment is a force on its top vertex.
            Assert.Equal(new object[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(2, 3, 0) }, Items(1));
            // Edges are index pairs: (0,1), (1,2), (2,0) for the triangle, and (2,-1) for the
            // fourth segment, whose free end is not a vertex.
            Assert.Equal(new object[] { 0, 1, 1, 2, 2, 0, 2, -1 }, Items(0));
            // The force is given as vertex index 2 and the vector (2,6) - (2,3) = (0,3,0).
            Assert.Equal(new object[] { 2, new Point3d(0, 3, 0) }, Items(2));
            // The force still points toward the leaf when the leaf is the segment's start.
            extract.Params.Input[0].Sources.Clear();
            // The fourth segment is replaced by its reverse, running from (2,6) to (2,3).
            extract.Params.Input[0].AddSource(Definitions.Values(doc, segments.Take(3).Cast<object>().Append(new Line(new Point3d(2, 6, 0), new Point3d(2, 3, 0))).ToArray()));
            doc.NewSolution(false);
            Assert.Equal(new object[] { 2, new Point3d(0, 3, 0) }, Items(2));
        }

        [Fact]
        public void VisualizeForceSetDrawsTheForcesOfTheSet()
        {
            var (doc, model) = Constructed();
            doc.NewSolution(false);
            model.VolatileData[0].CastTo(out ModelWithDomain m);
            var forces = m.ForceIdToObjects();
            // A set of two forces in the Inbetween configuration, so two arrowheads are expected.
            var visualize = Definitions.Add<VisualizeForceSet>(doc, Definitions.Values(doc, new ForceSet(forces[0], forces[1], m.Designdomain, TopologicalConfiguration.Inbetween)));
            doc.NewSolution(false);
            var pipeline = new DisplayPipeline();
            // DrawViewportWires is called directly with a pipeline that records calls; the test
            // counts them by name instead of rendering.
            visualize.DrawViewportWires(new GH_PreviewArgs(pipeline));
            Assert.Equal(2, pipeline.Drawn.Count(d => d.Call == "DrawArrowHead"));
        }

        [Theory]
        [InlineData(0, 1)] // a monomial stagnates along its line of action
        [InlineData(1, 1)] // a monomial diverges anywhere its point sees
        [InlineData(-1, 2)] // a binomial converges where its lines meet
        public void ForceSetDomainsGivesTheDomainOfEachRate(int entropy, int forces)
        {
            var doc = Definitions.NewDocument();
            // Interim forces (0,1) at the origin and (-1,-1) at (10,8): their lines meet at (0,-2).
            var model = Definitions.ConstructModel(doc, new[] { new Point3d(0, 0, 0), new Point3d(10, 8, 0) }, new[] { new Vector3d(0, -1, 0), new Vector3d(1, 1, 0) }).Params.Output[0];
            doc.NewSolution(false);
            model.VolatileData[0].CastTo(out ModelWithDomain m);
            var f = m.ForceIdToObjects();
            // With one force the set is monomial on f[1], whose line the stagnate case expects
            // along (1, 1), so it is the force at (10, 8); with two the set is binomial.
            var set = forces == 1 ? new ForceSet(f[1], m.Designdomain) : new ForceSet(f[0], f[1], m.Designdomain, TopologicalConfiguration.Inbetween);
            // With null passed for the first input, its first source is the value list the
            // component adds itself, which is then set to the rate.
            var domains = Definitions.Add<ForceSetDomains>(doc, null, model, Definitions.Values(doc, set));
            ((GH_ValueList)domains.Params.Input[0].Sources[0]).SelectItem(entropy + 1);
            doc.NewSolution(false);
            // Output 0 reports that the chosen rate has a non-empty domain for this set.
            Assert.True(Definitions.Output<bool>(domains, 0));
            var entropyDomain = Definitions.Output<Domain>(domains, 1);
            // Converge gives the single crossing point of the two lines; stagnate a segment with
            // zero cross product against (1, 1), so along the force's line; diverge the whole
            // design domain.
            if (entropy == -1) Assert.Equal(new Point3d(0, -2, 0), entropyDomain.PointsIn.Single());
            if (entropy == 0) Assert.Equal(0, Vector3d.CrossProduct(entropyDomain.SegmentsIn[0].PointAtEnd - entropyDomain.SegmentsIn[0].PointAtStart, new Vector3d(1, 1, 0)).Length, 9);
            if (entropy == 1) Assert.Equal(m.Designdomain, entropyDomain);
        }

        [Fact]
        public void AMonomialForceSetCannotConverge()
        {
            var (doc, model) = Constructed();
            doc.NewSolution(false);
            model.VolatileData[0].CastTo(out ModelWithDomain m);
            // The value list keeps its default item here; the monomial set gets a false output and
            // a warning rather than an error.
            var domains = Definitions.Add<ForceSetDomains>(doc, null, model, Definitions.Values(doc, new ForceSet(m.ForceIdToObjects()[0], m.Designdomain)));
            doc.NewSolution(false);
            Assert.False(Definitions.Output<bool>(domains, 0));
            Assert.Contains("The entropy rate domain for the created force set is empty", domains.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void ForceSetDomainsRejectsAnEntropyRateOutOfRange()
        {
            var (doc, model) = Constructed();
            // The component is first wired to 1, then that source is replaced by 3, outside the
            // rates -1 to 1.
            var domains = Definitions.Add<ForceSetDomains>(doc, null, model, Definitions.Values(doc, 1));
            domains.Params.Input[0].Sources.Clear();
            domains.Params.Input[0].AddSource(Definitions.Values(doc, 3));
            doc.NewSolution(false);
            Assert.Contains("The entropy rate input is not valid.", domains.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void RuleComponentsRejectIdentifiersOutOfRange()
        {
            var doc = Definitions.NewDocument();
            var forceS = Definitions.Add<ConstructRuleForceSelection>(doc, Definitions.Values(doc, 40));
            var nodeP = Definitions.Add<ConstructNodePlacementRule>(doc, Definitions.Values(doc, 9));
            var forceI = Definitions.Add<ConstructRuleForceIndeterminacies>(doc, Definitions.Values(doc, "7"));
            var constraint = Definitions.Add<ConstructTransformationConstraints>(doc, Definitions.Values(doc, -2));
            // Each component gets an identifier out of its range (40, 9, "7" and -2); the
            // constraint reports a warning where the three rule components report errors.
            doc.NewSolution(false);
            Assert.Contains("The force selection rule is not valid.", forceS.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Contains("The node placement rule is not valid.", nodeP.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Contains("The force indeterminacies rule is not valid.", forceI.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Contains("The transformation constraint is not valid.", constraint.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void RulesAndPolicyZipIntoOnePolicyPerEntry()
        {
            var doc = Definitions.NewDocument();
            // The assertions set the integer codes: rate 0 is Stagnate, force selection 2
            // MinMagnitude, type 1 Binomial, configuration 1 Peripheral, and node rule 1 takes 0.3
            // as its t parameter.
            var policy = Definitions.Policy(doc, 0, forceSelection: 2, type: 1, config: 1, nodeRule: 1, nodeValue: 0.3);
            doc.NewSolution(false);
            var result = Definitions.Output<Policy>(policy, 0);
            Assert.Equal(EntropyRate.Stagnate, result.entR);
            Assert.Equal(ForceSelectionRule.MinMagnitude, result.forceS.forceSelectionRule);
            Assert.Equal(ForceSetType.Binomial, result.forceS.forceSetType);
            Assert.Equal(TopologicalConfiguration.Peripheral, result.forceS.topologicalConfiguration);
            Assert.Equal(0.3, result.nodeP.tParam);
            // With no indeterminacies argument given, the rule is expected to be Random.
            Assert.Equal(ForceIndeterminaciesRule.Random, result.forceI.forceIndeterminaciesRule);
        }

        [Fact]
        public void ForceSelectionKeepsEveryRuleOfAMixedListAndTakesNoFlipAsFalse()
        {
            var doc = Definitions.NewDocument();
            // A list of rule numbers yields one selection per entry, in order: 1 then 2 gives
            // point proximity then minimum magnitude.
            var pointThenPlain = Definitions.Add<ConstructRuleForceSelection>(doc, Definitions.Values(doc, 1, 2));
            var plainThenRandom = Definitions.Add<ConstructRuleForceSelection>(doc, Definitions.Values(doc, 2, 0));
            // The empty Values wired to the fourth input leaves the flip input without data, which
            // must read as false.
            var noFlip = Definitions.Add<ConstructRuleForceSelection>(doc, Definitions.Values(doc, 2), null, null, Definitions.Values(doc));
            doc.NewSolution(false);
            doc.NewSolution(false);
            Assert.Equal(new[] { ForceSelectionRule.ProximityToUserSelectedPoint, ForceSelectionRule.MinMagnitude },
                pointThenPlain.Params.Output[0].VolatileData.Select(g => ((ForceSetSelection)g.ScriptVariable()).forceSelectionRule).ToArray());

            // 2 then 0 also keeps both entries; only the count is checked.
            Assert.Equal(2, plainThenRandom.Params.Output[0].VolatileData.Count);
            Assert.False(Definitions.Output<ForceSetSelection>(noFlip, 0).flipForces);
        }

        [Fact]
        public void PolicyRejectsIndeterminaciesOfAnotherTypeAndListsThatDoNotPair()
        {
            var doc = Definitions.NewDocument();
            // A string wired where force indeterminacies are expected is rejected.
            var wrongType = Definitions.Add<ConstructPolicy>(doc, Definitions.Values(doc, 0), Definitions.Values(doc, 0), Definitions.Values(doc, 0.0), Definitions.Values(doc, "rule"));
            // The force-indeterminacies source of another helper-built policy is reused as a valid
            // ForceI input.
            var forceI = Definitions.Policy(doc, 0).Params.Input[3].Sources[0];
            // One entropy rate, two force selections and three node values cannot be paired entry
            // by entry, so the lists are rejected.
            var unpaired = Definitions.Add<ConstructPolicy>(doc, Definitions.Values(doc, 0), Definitions.Values(doc, 0, 0), Definitions.Values(doc, 0.0, 1.0, 0.0), forceI);

            doc.NewSolution(false);
            Assert.Contains("The force indeterminacies are not valid.", wrongType.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Contains("The number of entR, ForceS, NodeP and ForceI must be identical", unpaired.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }
    }
}
