/*
 * Unit checks of the core library, each building small inputs and asserting the exact result. The
 * nested Probe model opens the protected create and remove steps, so tests can build bars and
 * edges by hand, remove them and walk the undo history. The last test instead solves a whole grown
 * definition from Definitions and checks the records of the output models, including a copy made
 * from them. Geometry is always in the XY plane, so cycle and intersection cases can be traced on
 * paper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Libra.Core;
using Libra.GH_Integration;
using Rhino.Geometry;
using Xunit;

namespace Libra.Tests
{
    /// <summary>The rules of the core that the jobs rest on: collections, graphs, values and the model's records.</summary>
    public class CoreTests
    {
        /// <summary>A model whose protected building and removing steps a test can take.</summary>
        private class Probe : Model
        {
            /// <summary>
            /// Builds a bar between two numeric nodes through the model's own protected step, so
            /// the bar's undo records are the ones the model keeps.
            /// </summary>
            public Bar Bar(RealNumericNode a, RealNumericNode b) => Core_CreateBar(a, b);
            /// <summary>
            /// Always makes a Bar_Double edge; the tests need only its ends and its Id.
            /// </summary>
            public Edge Edge(NumericNode a, NumericNode b, AlphabeticNode c, AlphabeticNode d) => Core_CreateEdge(EdgeType.Bar_Double, a, b, c, d);
            public void Remove(Element element) => Core_Remove(element);
        }

        /// <summary>
        /// The Remove overloads for lists, dictionaries and graphs take many items, return false if
        /// any item was missing, and still remove every item that was present.
        /// </summary>
        [Fact]
        public void RemovingSeveralItemsRemovesEveryItemPastAMissingOne()
        {
            var list = new List<int> { 1, 2, 3 };
            // 9 is missing, so the result is false, yet 2 and 3 are still removed, leaving { 1 }.
            Assert.False(list.Remove(new[] { 9, 2, 3 }));
            Assert.Equal(new[] { 1 }, list);
            var dictionary = new Dictionary<int, int> { { 1, 1 }, { 2, 2 } };
            Assert.False(dictionary.Remove(new[] { 9, 2 }));
            Assert.Equal(new[] { 1 }, dictionary.Keys);
            var graph = new Graph<int>();
            var edge = graph.AddEdge(1, 2);
            graph.AddVertex(3);
            // Removing vertex 1 also drops edge 1–2, so vertices 1 and 3 go, and only 2 stays.
            Assert.False(graph.Remove(new[] { 1, 3 }));
            Assert.Equal(new[] { 1, 2 }, graph.Vertices);
            // The first edge was never added, so the result is false; the real edge is still
            // removed, leaving no edges.
            Assert.False(graph.Remove(new[] { new BasicEdge<int>(7, 8), edge }));
            Assert.Empty(graph.Edges);
        }

        [Fact]
        public void ValuesEqualWithinTheToleranceHashAlikeAndEqualSequencesCompareEqual()
        {
            // 0.1 + 0.2 is not exactly 0.3 as a double, so this only passes if
            // equal-within-tolerance values also hash alike.
            Assert.Contains(new Coord2D(0.3, 0), new HashSet<Coord2D> { new Coord2D(0.1 + 0.2, 0) });
            Assert.Contains(new Coord3D(0.3, 0, 1), new HashSet<Coord3D> { new Coord3D(0.1 + 0.2, 0, 1) });
            Assert.Contains(new Weight(0.3), new HashSet<Weight> { new Weight(0.30001) });
            var sequence = new List<double> { 1, 2 };
            // A sequence compared with itself gives 0.
            Assert.Equal(0, new SequenceComparerCustom(new[] { true, true }).Compare(sequence, sequence));
        }

        [Fact]
        public void ArithmeticKeepsItsOrderAndRange()
        {
            // The double on the left minus the weight gives 0.9 − 0.2 = 0.7, so the operands keep
            // their order.
            Assert.Equal(0.7, (0.9 - new Weight(0.2)).W, 9);
            // 0 / 0 between weights gives 0, not NaN.
            Assert.Equal(0, (new Weight(0) / new Weight(0)).W);
            // −8 lies 2 from −10 and 3 from −5, so the closest multiple of 5 is −10.
            Assert.Equal(-10, (-8.0).ClosestMultipleOf(5));
            // The ceiling rounds up toward positive, so −7 goes to −5, not −10.
            Assert.Equal(-5, AlgebraRoutines.CeilingMultipleOf(-7, 5));
            // The second segment has zero length at (1,1), off the first segment, so there is no
            // intersection.
            Assert.Empty(Geometry2DRoutines.Get_LS_Intersection(new Coord2D(0, 0), new Coord2D(1, 0), new Coord2D(1, 1), new Coord2D(1, 1)));
        }

        [Fact]
        public void GraphsSortCollapseAndFindCycles()
        {
            var triangle = new List<BasicEdge<int>> { new BasicEdge<int>(1, 2), new BasicEdge<int>(3, 1), new BasicEdge<int>(2, 3) };
            // The edges come out of order and one is reversed (3,1), yet SortCycle chains them and
            // closes on the start: 1,2,3,1.
            Assert.True(triangle.SortCycle(out List<int> order));
            Assert.Equal(new[] { 1, 2, 3, 1 }, order);

            var graph = new Graph<int>();
            var collapsed = graph.AddEdge(1, 2);
            graph.AddEdge(2, 3);
            // Collapsing 1–2 merges vertex 2 into 1, so the edge 2–3 becomes 1–3.
            graph.CollapseEdge(collapsed);
            Assert.True(graph.Edges.Single().IsSimilar(new BasicEdge<int>(1, 3)));


            var probe = new Probe();
            var nodes = new[] { new Coord3D(0, 0, 0), new Coord3D(4, 0, 0), new Coord3D(2, 3, 0) }.Select(c => probe.CreateRealNumericNode(c)).ToArray();
            var bars = new[] { probe.Bar(nodes[0], nodes[1]) };
            // One bar cannot close a loop, so no cycle is found.
            Assert.Empty(new Graph(bars, new Force[0]).GetAllGraphCycles());
            bars = bars.Concat(new[] { probe.Bar(nodes[1], nodes[2]), probe.Bar(nodes[2], nodes[0]) }).ToArray();
            // The three bars form a triangle, whose single cycle holds the vertex indices 0, 1 and
            // 2.
            Assert.Equal(new[] { 0, 1, 2 }, new Graph(bars, new Force[0]).GetAllGraphCycles().Single().OrderBy(v => v));

            // Two pentagons through (0,0): the vertex they share is listed in one cycle only, and
            // the walk through the other stops where it is missing.
            nodes = new[] { (3, 1), (2, 3), (-1, 2), (0, 0), (2, -1), (-3, 1), (-2, -2), (0, -3), (1, -2) }.Select(c => probe.CreateRealNumericNode(new Coord3D(c.Item1, c.Item2, 0))).ToArray();
            // The pairs are 0–1, 1–2, 2–3, 3–4, 4–0 for one pentagon and 3–5, 5–6, 6–7, 7–8, 8–3
            // for the other, so node 3 is shared.
            bars = new[] { 0, 1, 2, 3, 4, 3, 5, 6, 7, 8 }.Select((a, i) => probe.Bar(nodes[a], nodes[new[] { 1, 2, 3, 4, 0, 5, 6, 7, 8, 3 }[i]])).ToArray();
            Assert.Equal(2, new Graph(bars, new Force[0]).GetAllGraphCycles().Count);
        }


        [Fact]
        public void ARandomPointOfADomainOfPointsIsOneOfThem()
        {
            var points = new[] { new Point3d(1, 0, 0), new Point3d(0, 1, 0) };
            // Only the first point array is filled, so the domain's random point must be one of
            // the two points given.
            var domain = new Domain(points, new Point3d[0], new LineCurve[0], new LineCurve[0], new Curve[0], new Curve[0]);
            Assert.Contains(domain.RandomPtAdvanced(new Random(0)), points);
        }

        [Fact]
        public void RemovalsAreUndoneWholeAndANewStepDropsWhatWasUndone()
        {
            var probe = new Probe();
            var node = probe.CreateRealNumericNode(new Coord3D(1, 2, 0));
            var letter = probe.CreateAlphabeticNode(new Coord3D(3, 4, 0));
            probe.Remove(node);
            probe.Remove(letter);
            // A step of −2 undoes both removals, so each node returns with its old Id and
            // coordinates.
            probe.UndoRedo(-2);
            Assert.Equal(new Point3d(1, 2, 0), probe.GetRealNumericNode(node.Id).Coord);
            Assert.Equal(new Point3d(3, 4, 0), probe.GetAlphabeticNode(letter.Id).Coord);

            // The node is looked up again by its Id, so the rest of the test works on the node the
            // model now holds.
            node = probe.GetRealNumericNode(node.Id);
            var other = probe.CreateRealNumericNode(new Coord3D(5, 0, 0));
            var edge = probe.Edge(node, other, probe.CreateAlphabeticNode(new Coord3D(0, 0, 0)), probe.GetAlphabeticNode(letter.Id));
            probe.Remove(edge);
            // Removing the edge also clears the node's incident edges and its adjacency.
            Assert.Empty(node.IncidentEdges);
            Assert.DoesNotContain(other, node.AdjacentNodes);
            probe.UndoRedo(-1);
            Assert.Equal(new[] { edge.Id }, node.IncidentEdges.Select(e => e.Id));

            // A new step after the undo drops the pending redo (the removal of the edge). The
            // UndoRedo(1) that follows therefore changes nothing, and both the node and the edge
            // stay.
            probe.CreateRealNumericNode(new Coord3D(6, 0, 0));
            probe.UndoRedo(1);
            Assert.NotNull(probe.GetRealNumericNode(node.Id));
            Assert.NotNull(probe.GetEdge(edge.Id));

        }

        [Fact]
        public void AGrownModelKeepsItsRecordsTrue()
        {
            var (doc, apply) = Definitions.Grown(1);
            var construct = (ConstructModel)doc.Objects.First(o => o is ConstructModel);
            doc.NewSolution(false);
            var initial = Definitions.Output<ModelWithDomain>(construct, 0);
            var grown = Definitions.Output<ModelWithDomain>(apply, 0);

            // Copying a model keeps every force.
            Assert.Equal(initial.Forces.Length, new ModelWithDomain(initial, initial.Designdomain, initial.Temp).Forces.Length);
            Assert.NotEmpty(initial.Recorder.GetFormDiagramObjects(initial).Item3.SelectMany(edges => edges));
            Assert.All(grown.NodesInFormDiagram, node => Assert.All(node.ConnectedForces, f => Assert.Contains(f, grown.Forces)));

            var model = new ModelWithDomain(grown);
            Bar bar = model.Bars[0];
            // Renaming a bar's first end node renames the bar, whose name then begins "9-".
            model.ChangeName(bar.Form_a, "9");
            Assert.StartsWith("9-", model.GetBar(bar.Id).Name);
            int forces = model.Forces.Length;
            // Turning one bar into forces appends exactly two forces at the end of Forces, each
            // tied to an edge in the force diagram.
            model.BarToForces(model.GetBar(bar.Id));
            var made = model.Forces.Skip(forces).ToArray();
            Assert.Equal(2, made.Length);
            Assert.All(made, f => Assert.Contains(model.Edges, e => e.AssociatedFormElement == f));
        }
    }
}
