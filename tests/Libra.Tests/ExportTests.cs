/*
 * Checks the components that write files, bake into the active Rhino document, draw previews or
 * place other components. Most tests grow a model with Definitions.Grown, add the component under
 * test with its inputs wired, solve the document once and read back what was written or baked.
 * Files go to a fresh folder under the temp path. Rhino scripts are cleared before each solve, so
 * the scripts assert only on what that solve ran. The tests share the one active Rhino document,
 * so layers and baked objects from earlier tests stay in it.
 */
using System.IO;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.GH_Integration;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Xunit;

namespace Libra.Tests
{
    /// <summary>The jobs that write files, bake into the Rhino document or place components.</summary>
    public class ExportTests
    {

        /// <summary>
        /// A new Guid names each folder, so the files read back were written by this run alone. The
        /// inner "out" folder does not exist until the component writes into it.
        /// </summary>
        private static string NewFolder() => Path.Combine(Path.GetTempPath(), "libra-" + System.Guid.NewGuid().ToString("N"), "out");

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ModelHistoryTabularWritesOneRowAStep(bool numbered)
        {
            var (doc, apply) = Definitions.Grown();
            string folder = NewFolder();
            // The null keeps the component's own toggle on input 0, which is switched on just
            // below. The last input picks numbered or named rules.
            var history = Definitions.Add<ModelHistoryTabular>(doc, null, apply.Params.Output[0], Definitions.Values(doc, folder), Definitions.Values(doc, "history"), Definitions.Values(doc, numbered));
            ((GH_BooleanToggle)history.Params.Input[0].Sources[0]).Value = true;
            // A model without steps gives the header alone.
            var construct = doc.Objects.OfType<ConstructModel>().Single();
            // This component gets a plain true value on input 0 in place of its toggle.
            Definitions.Add<ModelHistoryTabular>(doc, Definitions.Values(doc, true), construct.Params.Output[0], Definitions.Values(doc, folder), Definitions.Values(doc, "empty"));
            doc.NewSolution(false);
            var rows = File.ReadAllLines(Path.Combine(folder, "history.csv"));
            // Three grown steps give a header row plus one row for each step: four rows.
            Assert.Equal(4, rows.Length);
            Assert.StartsWith("step,", rows[0]);
            string rule = rows[1].Split(',')[1];
            // The rule column holds a number only when numbering is on.
            Assert.Equal(numbered, int.TryParse(rule, out _));
            Assert.Single(File.ReadAllLines(Path.Combine(folder, "empty.csv")));
        }

        [Fact]
        public void ModelMetricsTabularWritesTheMetricsAndNothingWhenExportIsOff()
        {
            var (doc, apply) = Definitions.Grown();
            string folder = NewFolder();
            var metrics = Definitions.Add<ModelMetricsTabular>(doc, null, apply.Params.Output[0], Definitions.Values(doc, folder), Definitions.Values(doc, "metrics"));
            // The first solve runs with the export toggle still off and must write no file.
            doc.NewSolution(false);
            Assert.False(File.Exists(Path.Combine(folder, "metrics.csv")));
            ((GH_BooleanToggle)metrics.Params.Input[0].Sources[0]).Value = true;
            doc.NewSolution(false);
            var rows = File.ReadAllLines(Path.Combine(folder, "metrics.csv"));
            // A header and a single row of values.
            Assert.Equal(2, rows.Length);
            var grown = Definitions.Output<ModelWithDomain>(apply, 0);
            // The second column holds the bar count of the grown model.
            Assert.Equal(grown.Bars.Length.ToString(), rows[1].Split(',')[1]);
        }

        [Fact]
        public void ExportToIllustratorBakesLayersAndRunsTheExport()
        {
            var rhino = RhinoDoc.ActiveDoc;
            // The export reads these layers from the Rhino document, so they are created
            // beforehand.
            foreach (var layer in new[] { "Default_Boundary", "Default_Void", "DefaultGround", "Default_Hatch" }) rhino.Layers.Add(layer, System.Drawing.Color.Black);
            var (doc, apply) = Definitions.Grown();
            string folder = NewFolder();
            var export = Definitions.Add<ModelExportToAI>(doc, null, apply.Params.Output[0], Definitions.Values(doc, new Plane(new Point3d(30, 0, 0), Vector3d.XAxis)));
            ((GH_BooleanToggle)export.Params.Input[0].Sources[0]).Value = true;
            ((GH_BooleanToggle)export.Params.Input[5].Sources[0]).Value = true;
            export.Params.Input[6].AddSource(Definitions.Values(doc, folder));
            export.Params.Input[7].AddSource(Definitions.Values(doc, "diagram"));
            export.Params.Input[8].AddSource(Definitions.Values(doc, new Plane(new Point3d(0, 30, 0), Vector3d.ZAxis)));
            export.Params.Input[14].AddSource(Definitions.Values(doc, Definitions.Rectangle(2, 2, 4, 4)));
            // Clears earlier scripts, so the script check below sees only this solve's export
            // command.
            RhinoApp.Scripts.Clear();
            doc.NewSolution(false);

            Assert.Empty(export.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            var grown = Definitions.Output<ModelWithDomain>(apply, 0);
            int compression = grown.Bars.Count(b => b.IsInCompression), tension = grown.Bars.Length - compression;
            // Each bar, and its mirror copy.
            Assert.Equal(2 * compression, rhino.Objects.FindByLayer(rhino.Layers.FindName("B_GEOMETRY_COMPRESSION")).Length);
            Assert.Equal(2 * tension, rhino.Objects.FindByLayer(rhino.Layers.FindName("B_GEOMETRY_TENSION")).Length);
            Assert.Equal(8, rhino.Objects.FindByLayer(rhino.Layers.FindName("M_VIZ_AXES")).Length);
            // The export command names the folder and file wired above, joined with a backslash
            // and the .ai extension.
            Assert.Contains(RhinoApp.Scripts, s => s.Contains(folder + @"\diagram.ai"));
            // Every object on the node layer is left selected after the export.
            Assert.True(rhino.Objects.Where(o => o.Attributes.LayerIndex == rhino.Layers.FindName("N_GEOMETRY").Index).All(o => o.IsSelected));
        }

        [Fact]
        public void ExportToIllustratorMirrorsAModelWhoseDomainHasNoRegion()
        {
            var rhino = RhinoDoc.ActiveDoc;
            foreach (var layer in new[] { "Default_Boundary", "Default_Void", "DefaultGround", "Default_Hatch" }) rhino.Layers.Add(layer, System.Drawing.Color.Black);
            var doc = Definitions.NewDocument();
            // The domain holds only a single line in its third array and no closed curve. The test
            // passes if the export reports no error.
            var line = new Domain(new Point3d[0], new Point3d[0], new[] { new LineCurve(new Point3d(-5, 4, 0), new Point3d(15, 4, 0)) }, new LineCurve[0], new Curve[0], new Curve[0]);
            var construct = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads, line);
            var export = Definitions.Add<ModelExportToAI>(doc, null, construct.Params.Output[0], Definitions.Values(doc, new Plane(new Point3d(30, 0, 0), Vector3d.XAxis)));
            ((GH_BooleanToggle)export.Params.Input[0].Sources[0]).Value = true;
            doc.NewSolution(false);
            Assert.Empty(export.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void AnimatedExportBakesAFrameOfAStep()
        {
            var (doc, apply) = Definitions.Grown();
            string folder = NewFolder();
            var animated = Definitions.Add<ModelExportToAIAnimated>(doc, null, apply.Params.Output[0]);
            ((GH_BooleanToggle)animated.Params.Input[0].Sources[0]).Value = true;
            ((GH_NumberSlider)animated.Params.Input[2].Sources[0]).SetSliderValue(0.5m);
            animated.Params.Input[3].Sources.Clear();
            animated.Params.Input[3].AddSource(Definitions.Values(doc, true));
            animated.Params.Input[7].AddSource(Definitions.Values(doc, folder));
            animated.Params.Input[8].AddSource(Definitions.Values(doc, "frame"));
            RhinoApp.Scripts.Clear();
            doc.NewSolution(false);

            Assert.Empty(animated.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            // Halfway through three steps: step 1 and half of the next.
            Assert.Equal(1, Definitions.Output<int>(animated, 0));
            Assert.Equal(0.5, Definitions.Output<double>(animated, 1), 9);
            Assert.Single(RhinoApp.Scripts);
        }

        [Fact]
        public void AnimatedExportBeforeTheFirstStepGivesTheFraction()
        {
            var (doc, apply) = Definitions.Grown(4);
            var animated = Definitions.Add<ModelExportToAIAnimated>(doc, null, apply.Params.Output[0]);
            ((GH_NumberSlider)animated.Params.Input[2].Sources[0]).SetSliderValue(0.1m);
            doc.NewSolution(false);
            Assert.Equal(0, Definitions.Output<int>(animated, 0));
            Assert.Equal(0.4, Definitions.Output<double>(animated, 1), 9);
        }

        [Fact]
        public void BakedBarsCarryNoArrowheadWhileBakedForcesDo()
        {
            var doc = Definitions.NewDocument();
            var construct = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads);
            // A peripheral binomial step: a bar ends at a node whose load pushes on it.
            var apply = Definitions.Apply(doc, construct.Params.Output[0], 1, Definitions.Policy(doc, 1, type: 1, config: 1));
            doc.NewSolution(false);
            var ids = new System.Collections.Generic.List<System.Guid>();
            apply.BakeGeometry(RhinoDoc.ActiveDoc, ids);
            var lines = RhinoDoc.ActiveDoc.Objects.Where(o => ids.Contains(o.Id) && o.Geometry is Line).ToList();
            Assert.Contains(lines, o => o.Attributes.ObjectColor != Painter.Force_Color);
            // A baked line has an end arrowhead exactly when it carries the force colour, so bars
            // (in other colours) have none.
            Assert.All(lines, o => Assert.Equal(o.Attributes.ObjectColor == Painter.Force_Color, o.Attributes.ObjectDecoration == Rhino.DocObjects.ObjectDecoration.EndArrowhead));
        }

        [Fact]
        public void PreviewAndBakeOfConstructModelApplyAndSelectBar()
        {
            var (doc, apply) = Definitions.Grown(1);
            doc.NewSolution(false);
            var construct = doc.Objects.OfType<ConstructModel>().Single();
            var bar = Definitions.Output<ModelWithDomain>(apply, 0).Bars[0];
            var select = Definitions.Add<SelectBar>(doc, apply.Params.Output[0], Definitions.Values(doc, bar.Name));
            doc.NewSolution(false);
            // Each component first draws into a recording pipeline and is then baked. Every drawn
            // call except arrowheads must match one baked object.
            foreach (GH_Component component in new GH_Component[] { construct, apply, select })
            {
                var pipeline = new DisplayPipeline();
                component.DrawViewportWires(new GH_PreviewArgs(pipeline));
                var ids = new System.Collections.Generic.List<System.Guid>();
                component.BakeGeometry(RhinoDoc.ActiveDoc, ids);
                int lines = pipeline.Drawn.Count(d => d.Call == "DrawLine");
                Assert.True(lines > 0);
                Assert.Equal(pipeline.Drawn.Count(d => d.Call != "DrawArrowHead"), ids.Count);
                Assert.True(component.ClippingBox.IsValid);
            }
            // SelectBar is baked last, so the last baked line is its selected bar, drawn in the
            // highlight colour.
            var baked = RhinoDoc.ActiveDoc.Objects.Last(o => o.Geometry is Line);
            Assert.Equal(Painter.Highlight_Color, baked.Attributes.ObjectColor);
        }

        [Fact]
        public void AutomaticPlacementPlacesAChainThatRunsOnceAModelIsWired()
        {
            var doc = Definitions.NewDocument();
            var construct = Definitions.ConstructModel(doc, Definitions.FourAnchors, Definitions.FourLoads);
            var placement = Definitions.Add<AutomaticPlacement>(doc);
            ((GH_ButtonObject)placement.Params.Input[0].Sources[0]).ButtonDown = true;
            doc.NewSolution(false);
            ((GH_ButtonObject)placement.Params.Input[0].Sources[0]).ButtonDown = false;

            var apply = doc.Objects.OfType<ApplyTransformation>().Single();
            Assert.Single(doc.Objects.OfType<GH_Group>());
            // The placed policy's output must be the single wire into input 3 of
            // ApplyTransformation.
            Assert.Same(doc.Objects.OfType<ConstructPolicy>().Single().Params.Output[0], apply.Params.Input[3].Sources.Single());
            // The placed rules ask for their seeds, as a user sees on the canvas.
            doc.NewSolution(false);
            foreach (var rule in doc.Objects.OfType<GH_Component>().ToList().Where(c => c is ConstructRuleForceSelection || c is ConstructNodePlacementRule || c is ConstructRuleForceIndeterminacies))
                foreach (var input in rule.Params.Input.Where(p => p.NickName == "seed" || p.NickName == "absolute")) input.AddSource(Definitions.Values(doc, 4));
            // ApplyTransformation runs only once the model is wired and its toggle is on. One
            // iteration with the single placed policy leaves one history entry.
            apply.Params.Input[2].AddSource(construct.Params.Output[0]);
            ((GH_BooleanToggle)apply.Params.Input[0].Sources[0]).Value = true;
            doc.NewSolution(false);
            Assert.Single(Definitions.Output<ModelWithDomain>(apply, 0).PoliciesHistory);
        }
    }
}
