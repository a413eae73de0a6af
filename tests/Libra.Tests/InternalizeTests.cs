/*
 * Round-trips a model through a Model parameter's saved state: the solved model is copied from
 * volatile into persistent data, the parameter is written to a chunk, and a fresh parameter in a
 * new document reads it back and solves. The restored model is then compared field by field with
 * the one the source component produced, and fed to Model Undo and Model Metrics to show it still
 * works as input. A value that is not a model is checked to be dropped by the parameter.
 */
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Libra.Core;
using Libra.GH_Integration;
using Rhino.Geometry;
using Xunit;

namespace Libra.Tests
{
    /// <summary>Internalize Model: a model saved with the document and restored when it opens.</summary>
    public class InternalizeTests
    {

        /// <summary>The model wired into Internalize Model, internalised, saved and read into a new parameter.</summary>
        private static (ModelWithDomain Original, ModelWithDomain Restored) RoundTrip(int steps, Domain domain = null)
        {
            var doc = Definitions.NewDocument();
            GH_Component source = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads, domain);
            // With steps above zero the constructed model is grown by Apply with three policies of
            // rates 1, 0 and -1, the last two binomial; with zero the constructed model itself is
            // round-tripped.
            if (steps > 0) source = Definitions.Apply(doc, source.Params.Output[0], steps, Definitions.Policy(doc, 1), Definitions.Policy(doc, 0, type: 1), Definitions.Policy(doc, -1, type: 1));
            var param = new ModelParam();
            doc.AddObject(param, false);
            param.AddSource(source.Params.Output[0]);
            doc.NewSolution(false);
            // Copying the solved volatile data into persistent data and then clearing the sources
            // leaves the parameter holding the model itself, which is what Write stores.
            param.SetPersistentData(param.VolatileData.Cast<object>().ToArray());
            param.Sources.Clear();
            var saved = new GH_LooseChunk("Param");
            param.Write(saved);

            var opened = Definitions.NewDocument();
            var restored = new ModelParam();
            restored.Read(saved);
            opened.AddObject(restored, false);
            opened.NewSolution(false);
            // Single requires exactly one item after reading, and CastTo must succeed for that
            // item to count as a model.
            Assert.True(restored.VolatileData.Single().CastTo(out ModelWithDomain model));
            return (Definitions.Output<ModelWithDomain>(source, 0), model);
        }

        private static void AssertEqual(ModelWithDomain expected, ModelWithDomain actual)
        {
            Assert.Equal(expected.NodesInFormDiagram.Select(n => (n.Id, n.Coord)), actual.NodesInFormDiagram.Select(n => (n.Id, n.Coord)));
            // Force magnitudes are rounded to 9 places so tiny floating point differences do not
            // fail the comparison; forces are compared as direction times magnitude.
            Assert.Equal(expected.Bars.Select(b => (b.Id, b.IsInCompression, System.Math.Round(b.ForceMagnitude, 9))), actual.Bars.Select(b => (b.Id, b.IsInCompression, System.Math.Round(b.ForceMagnitude, 9))));
            Assert.Equal(expected.Forces.Select(f => (f.Id, f.Anchor.Id, f.Direction * f.Magnitude)), actual.Forces.Select(f => (f.Id, f.Anchor.Id, f.Direction * f.Magnitude)));
            Assert.Equal(expected.Temp, actual.Temp);
            // Steps are compared through the force set's name and three further history items
            // rather than through the objects themselves.
            Assert.Equal(expected.PoliciesHistory.Values.Select(h => (h.Item4.Name, h.Item5, h.Item6, h.Item7)), actual.PoliciesHistory.Values.Select(h => (h.Item4.Name, h.Item5, h.Item6, h.Item7)));
            Assert.Equal(expected.InitialModel.Forces.Length, actual.InitialModel.Forces.Length);
        }

        [Fact]
        public void AGrownModelComesBackEqualAndFeedsTheModelComponents()
        {
            var (original, restored) = RoundTrip(3);
            AssertEqual(original, restored);
            // Undo works on the restored model as on the original.
            var doc = Definitions.NewDocument();
            var undo = Definitions.Add<ModelUndo>(doc, Definitions.Values(doc, restored), Definitions.Values(doc, 2));
            var metrics = Definitions.Add<ModelMetrics>(doc, Definitions.Values(doc, restored));
            doc.NewSolution(false);
            // Undoing 2 of the 3 recorded steps leaves one history entry.
            Assert.Single(Definitions.Output<ModelWithDomain>(undo, 0).PoliciesHistory);
            Assert.Equal(original.Bars.Length, Definitions.Output<int>(metrics, 2));
        }

        [Fact]
        public void AConstructedModelWithoutHistoryComesBackEqual()
        {
            // A planar region domain with a void.
            var domain = new Domain(new Point3d[0], new Point3d[0], new LineCurve[0], new LineCurve[0],
                new[] { LibraHost.Host.Rectangle(-5, -5, 15, 12) }, new[] { LibraHost.Host.Rectangle(4, 3, 6, 5) });
            var (original, restored) = RoundTrip(0, domain);
            AssertEqual(original, restored);
            Assert.Empty(restored.PoliciesHistory);
            // (5, 4) lies in the void and (1, 1) in the region outside it, so the restored domain
            // must keep both the region and its hole.
            Assert.False(restored.Designdomain.IsPtInside(new Point3d(5, 4, 0), false));
            Assert.True(restored.Designdomain.IsPtInside(new Point3d(1, 1, 0), false));
        }

        [Fact]
        public void WhatIsNoModelIsRejected()
        {
            var doc = Definitions.NewDocument();
            var param = new ModelParam();
            doc.AddObject(param, false);
            param.AddSource(Definitions.Values(doc, 42));
            doc.NewSolution(false);
            // The integer cannot be cast to a model, so the parameter holds no item at all.
            Assert.Empty(param.VolatileData);
        }
    }
}
