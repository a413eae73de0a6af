/*
 * Builds small Grasshopper documents in memory, wires components to value sources, solves them and
 * reads outputs, to check two host behaviours: a constraint component that supplies its own value
 * list, and a force set handed through a generic value wire to Deconstruct Force Set.
 */
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.GH_Integration;
using Rhino.Geometry;
using Xunit;

namespace Libra.Tests
{
    /// <summary>The components as the host runs them: value lists, generic wires, required inputs.</summary>
    public class HostTests
    {
        [Fact]
        public void ConstraintReadsItsRuleFromTheValueListItAdds()
        {
            var doc = Definitions.NewDocument();
            var constraint = Definitions.Add<ConstructTransformationConstraints>(doc);
            // Single throws unless the first input has exactly one source, so this also checks
            // that adding the component wired one value list and nothing else.
            var list = (GH_ValueList)constraint.Params.Input[0].Sources.Single();
            list.SelectItem(1);
            doc.NewSolution(false);
            // The rule asked for its lengths on the first solve.
            constraint.Params.Input[1].AddSource(Definitions.Values(doc, 1.5));
            constraint.Params.Input[2].AddSource(Definitions.Values(doc, 4));
            doc.NewSolution(false);

            var result = Definitions.Output<TransformationConstraint>(constraint, 0);
            // Item 1 of that list is expected to be equal bar lengths, and the two numbers wired
            // after the first solution come back as the minimum and maximum.
            Assert.Equal(Constraint.EqualBarLengths, result.transformationConstraint);
            Assert.Equal(1.5, result.minimumLength);
            Assert.Equal(4, result.maximumLength);
        }

        [Fact]
        public void DeconstructForceSetReadsAForceSetThroughAGenericWire()
        {
            var doc = Definitions.NewDocument();
            var model = Definitions.ConstructModel(doc, new[] { new Point3d(1, 2, 0) }, new[] { new Vector3d(0, -3, 0) });
            doc.NewSolution(false);
            var m = Definitions.Output<ModelWithDomain>(model, 0);
            // The set holds the model's first interim force, found by matching the id stored in
            // Temp[0].
            var deconstruct = Definitions.Add<DeconstructForceSet>(doc, Definitions.Values(doc, new ForceSet(m.Forces.First(f => f.Id == m.Temp[0]), m.Designdomain)));
            doc.NewSolution(false);

            Assert.Equal(new Point3d(1, 2, 0), Definitions.Output<Point3d>(deconstruct, 1));
            // The applied load (0, -3, 0) comes back as (0, 3, 0), since the interim force opposes
            // it; the point is the anchor unchanged.
            Assert.Equal(new Vector3d(0, 3, 0), Definitions.Output<Vector3d>(deconstruct, 2));
        }
    }
}
