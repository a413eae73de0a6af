using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.GH_Integration;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace LibraHost
{
    /// <summary>
    /// Does Grasshopper's part for the plug-in: loads it by path, creates its objects, and solves a
    /// definition on a document of the stand-in.
    /// </summary>
    public static class Host
    {
        public static string DefaultPluginPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Libra.dll");

        /// <summary>
        /// The plug-in's assembly info and one instance of every public document object it holds.
        /// </summary>
        public static (GH_AssemblyInfo Info, List<IGH_DocumentObject> Objects) LoadPlugin(string path)
        {
            Assembly assembly = Assembly.LoadFrom(path);
            var types = assembly.GetExportedTypes().Where(t => !t.IsAbstract).ToList();
            var info = (GH_AssemblyInfo)Activator.CreateInstance(types.First(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)));
            var objects = types
                .Where(t => typeof(IGH_DocumentObject).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (IGH_DocumentObject)Activator.CreateInstance(t))
                .ToList();
            return (info, objects);
        }

        public static IGH_DocumentObject Create(IEnumerable<IGH_DocumentObject> objects, string name) =>
            (IGH_DocumentObject)Activator.CreateInstance(objects.First(o => o.Name == name).GetType());

        /// <summary>A parameter on the canvas holding the given values, as a user would internalise them.</summary>
        public static IGH_Param Values(GH_Document doc, params object[] values)
        {
            var param = new Param_GenericObject();
            param.SetPersistentData(values);
            doc.AddObject(param, false);
            return param;
        }

        public static Curve Rectangle(double x0, double y0, double x1, double y1) =>
            new PolylineCurve(new[] { new Point3d(x0, y0, 0), new Point3d(x1, y0, 0), new Point3d(x1, y1, 0), new Point3d(x0, y1, 0), new Point3d(x0, y0, 0) });

        /// <summary>The input of the given nickname, when the component has it.</summary>
        public static IGH_Param Input(GH_Component component, string nickName) =>
            component.Params.Input.FirstOrDefault(p => p.NickName == nickName);

        /// <summary>
        /// Construct Model (three anchored forces in a rectangular domain), read back by the
        /// components that deconstruct, select and show it; the four rule components and five
        /// transformation policies; Force Set Domains, Deconstruct and Visualize Force Set on a
        /// force set of the model; Apply Transformation Policy growing the model by five steps, read
        /// back by the metrics, history, undo, topology, visualization and export components and
        /// internalized; Rebuild Model on the history file written; the fast policy applied once;
        /// Automatic Placement. Value lists, sliders, toggles and buttons are the ones the
        /// components add themselves; the inputs that a rule adds after its first solve get their
        /// values on a second solve, as a user would wire them.
        /// </summary>
        public static GH_Document BuildDefinition(List<IGH_DocumentObject> objects)
        {
            var doc = new GH_Document();
            Instances.ActiveCanvas.Document = doc;

            var points = Values(doc, new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(5, 8, 0));
            var vectors = Values(doc, new Vector3d(0, -1, 0), new Vector3d(0, -1, 0), new Vector3d(0, 2, 0));
            var domain = Values(doc, new Domain(new Point3d[0], new Point3d[0], new LineCurve[0], new LineCurve[0],
                new[] { Rectangle(-5, -5, 15, 12) }, new Curve[0]));

            GH_Component Add(string name, params IGH_Param[] inputs)
            {
                var component = (GH_Component)Create(objects, name);
                doc.AddObject(component, false);
                for (int i = 0; i < inputs.Length; i++)
                    if (inputs[i] != null) component.Params.Input[i].AddSource(inputs[i]);
                return component;
            }

            var construct = Add("Construct Model", points, vectors, domain);
            var model = construct.Params.Output[0];
            Add("Deconstruct Model", model);
            Add("Model Geometry", model);
            var forceS = Add("Construct Force Selection Rule");
            var forceS2 = Add("Construct Force Selection Rule");
            var nodeP = Add("Construct Node Placement Rule");
            var forceI = Add("Construct Force Indeterminacies Rule");
            var constraint = Add("Construct Transformation Constraint");
            // Binomial sets for the second selection rule; policies converge, stagnate and diverge.
            ((GH_ValueList)forceS2.Params.Input[1].Sources[0]).SelectItem(1);
            var policies = new[] { (-1, forceS2), (0, forceS), (1, forceS), (0, forceS2), (1, forceS2) }.Select(p =>
            {
                var policy = Add("Construct Transformation Policy");
                ((GH_ValueList)policy.Params.Input[0].Sources[0]).SelectItem(p.Item1 + 1);
                policy.Params.Input[1].AddSource(p.Item2.Params.Output[0]);
                policy.Params.Input[2].AddSource(nodeP.Params.Output[0]);
                policy.Params.Input[3].AddSource(forceI.Params.Output[0]);
                return policy;
            }).ToList();
            var forceSet = Values(doc);
            var domains = Add("Force Set Domains");
            ((GH_ValueList)domains.Params.Input[0].Sources[0]).SelectItem(1);
            domains.Params.Input[1].AddSource(model);
            domains.Params.Input[2].AddSource(forceSet);

            var apply = Add("Apply Transformation Policy");
            ((GH_BooleanToggle)apply.Params.Input[0].Sources[0]).Value = true;
            ((GH_NumberSlider)apply.Params.Input[1].Sources[0]).SetSliderValue(5);
            apply.Params.Input[2].AddSource(model);
            foreach (var policy in policies) apply.Params.Input[3].AddSource(policy.Params.Output[0]);
            var grown = apply.Params.Output[0];
            Add("Deconstruct Force Set", forceSet);
            Add("Visualize Force Set", forceSet);
            Add("Select Force", model, Values(doc, 0.5));
            Add("Select Bar", grown, Values(doc, 0.0));
            foreach (var topology in objects.Where(o => o.Name == "Model Topology"))
            {
                var component = (GH_Component)Activator.CreateInstance(topology.GetType());
                doc.AddObject(component, false);
                component.Params.Input[0].AddSource(grown);
            }
            Add("Convex Hull in 2D", points);
            Add("Extract a graph connectivity from a set of segments", Values(doc,
                new Line(new Point3d(0, 0, 0), new Point3d(4, 0, 0)), new Line(new Point3d(4, 0, 0), new Point3d(2, 3, 0)), new Line(new Point3d(2, 3, 0), new Point3d(0, 0, 0))));
            Add("Model Metrics (text)", grown);
            Add("Model History", grown, Values(doc, 2));
            Add("Model Undo", grown, Values(doc, 2));
            Add("Visualize Transformations", grown);
            Add("Model Metrics (spider graph)", grown);
            // Files, bakes and placements: the tabular exports into a folder of their own, the
            // exports to Illustrator baked into the Rhino document, and Automatic Placement.
            string folder = Path.Combine(Path.GetTempPath(), "libra-host");
            foreach (var name in new[] { "Model History (tabular)", "Model Metrics (tabular)" })
            {
                var tabular = Add(name, null, grown, Values(doc, folder), Values(doc, name.Split(' ')[1].ToLower()));
                ((GH_BooleanToggle)tabular.Params.Input[0].Sources[0]).Value = true;
            }
            Add("Rebuild Model", Values(doc, folder), Values(doc, "history"));
            foreach (var layer in new[] { "Default_Boundary", "Default_Void", "DefaultGround", "Default_Hatch" }) RhinoDoc.ActiveDoc.Layers.Add(layer, System.Drawing.Color.Black);
            var illustrator = Add("Model Export to Illustrator", null, grown);
            ((GH_BooleanToggle)illustrator.Params.Input[0].Sources[0]).Value = true;
            ((GH_BooleanToggle)illustrator.Params.Input[5].Sources[0]).Value = true;
            illustrator.Params.Input[6].AddSource(Values(doc, folder));
            illustrator.Params.Input[7].AddSource(Values(doc, "diagram"));
            illustrator.Params.Input[8].AddSource(Values(doc, new Plane(new Point3d(0, 30, 0), Vector3d.ZAxis)));
            var animated = Add("Model Export to Illustrator (animated)", null, grown);
            ((GH_BooleanToggle)animated.Params.Input[0].Sources[0]).Value = true;
            ((GH_NumberSlider)animated.Params.Input[2].Sources[0]).SetSliderValue(0.5m);
            var placement = Add("Automatic Placement");
            ((GH_ButtonObject)placement.Params.Input[0].Sources[0]).ButtonDown = true;

            var internalize = (ModelParam)Create(objects, "Internalize Model");
            doc.AddObject(internalize, false);
            internalize.AddSource(grown);
            var fast = Add("Construct Transformation Policy (fast)");
            ((GH_ValueList)fast.Params.Input[0].Sources[0]).SelectItem(2);
            var fastApply = Add("Apply Transformation Policy");
            ((GH_BooleanToggle)fastApply.Params.Input[0].Sources[0]).Value = true;
            fastApply.Params.Input[2].AddSource(model);
            fastApply.Params.Input[3].AddSource(fast.Params.Output[0]);
            doc.NewSolution(false);
            ((GH_ButtonObject)placement.Params.Input[0].Sources[0]).ButtonDown = false;

            // The inputs the rules asked for, and a monomial force set of the model's first
            // interim force, as a script component would build it.
            foreach (var rule in new[] { forceS, forceS2 }) Input(rule, "seed").AddSource(Values(doc, 7));
            Input(nodeP, "seed").AddSource(Values(doc, 3));
            Input(forceI, "seed").AddSource(Values(doc, 5));
            Input(forceI, "absolute").AddSource(Values(doc, 2.0));
            constraint.Params.Input[1].AddSource(Values(doc, 1.0));
            constraint.Params.Input[2].AddSource(Values(doc, 6.0));
            model.VolatileData[0].CastTo(out ModelWithDomain m);
            Force first = m.Forces.First(f => f.Id == m.Temp[0]);
            ((Param_GenericObject)forceSet).SetPersistentData(new ForceSet(first, m.Designdomain));
            return doc;
        }

        public static void Print(GH_Document doc, TextWriter output)
        {
            foreach (var component in doc.Objects.OfType<GH_Component>())
            {
                output.WriteLine($"== {component.Name}");
                foreach (var p in component.Params.Output)
                {
                    var items = p.VolatileData.Select(g => g?.ToString() ?? "<null>").ToList();
                    output.WriteLine($"  {p.Name} ({items.Count}):");
                    foreach (var item in items.Take(12)) output.WriteLine("    " + item.Replace(Environment.NewLine, Environment.NewLine + "    "));
                    if (items.Count > 12) output.WriteLine($"    ... {items.Count - 12} more");
                }
                var pipeline = new DisplayPipeline();
                component.DrawViewportWires(new GH_PreviewArgs(pipeline));
                if (pipeline.Drawn.Count > 0)
                    output.WriteLine("  preview: " + string.Join(", ", pipeline.Drawn.GroupBy(d => d.Call).Select(g => $"{g.Count()} {g.Key}")));
                foreach (GH_RuntimeMessageLevel level in new[] { GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Remark })
                    foreach (var m in component.RuntimeMessages(level)) output.WriteLine($"  [{level}] {m}");
            }
        }

        public static int Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : DefaultPluginPath;
            var (info, objects) = LoadPlugin(path);
            Console.WriteLine($"{info.Name}: {info.Description} ({info.Id})");
            Console.WriteLine($"{objects.Count} objects:");
            foreach (var o in objects)
                Console.WriteLine($"  {o.Name} | {o.NickName} | {o.Category} | {o.SubCategory} | {o.Exposure}");

            var doc = BuildDefinition(objects);
            doc.NewSolution(false);
            Print(doc, Console.Out);
            Console.WriteLine("Rhino document: " + string.Join(", ", RhinoDoc.ActiveDoc.Layers.Select(l => $"{l.Name} ({RhinoDoc.ActiveDoc.Objects.FindByLayer(l).Length})").Where(l => !l.EndsWith("(0)"))));
            foreach (var script in RhinoApp.Scripts) Console.WriteLine("Rhino ran: " + script.Replace("\n", " "));
            foreach (var file in Directory.GetFiles(Path.Combine(Path.GetTempPath(), "libra-host")))
                Console.WriteLine(Path.GetFileName(file) + ":" + Environment.NewLine + File.ReadAllText(file));
            Console.WriteLine("Placed and grouped: " + string.Join(", ", doc.Objects.Where(o => doc.Objects.OfType<GH_Group>().Single().ObjectIDs.Contains(o.InstanceGuid)).Select(o => o.NickName)));

            // Internalize Model: the grown model saved with the document and read into the
            // parameter of a document opened anew, then read back by Model Metrics.
            var internalized = doc.Objects.OfType<ModelParam>().Single();
            internalized.SetPersistentData(internalized.VolatileData.Cast<object>().ToArray());
            internalized.Sources.Clear();
            var saved = new GH_LooseChunk("Definition");
            internalized.Write(saved);
            var opened = new GH_Document();
            var restored = (ModelParam)Create(objects, "Internalize Model");
            restored.Read(saved);
            opened.AddObject(restored, false);
            var metrics = (GH_Component)Create(objects, "Model Metrics (text)");
            opened.AddObject(metrics, false);
            metrics.Params.Input[0].AddSource(restored);
            opened.NewSolution(false);
            Console.WriteLine("Internalized and restored: " + restored.VolatileData.Single());
            Print(opened, Console.Out);
            return 0;
        }
    }
}
