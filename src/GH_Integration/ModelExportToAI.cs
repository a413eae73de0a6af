/*
 * Bakes a structural model and its analysis graphics into the active Rhino document on fixed
 * layers, and can then export the result to an Illustrator file. When the component is added to a
 * canvas, it wires a toggle or slider into each of the bake, node radius, force scale and export
 * inputs that has no source. Each solution reads the seventeen inputs by index. It stops with an
 * error when the model or any checked numeric setting fails to convert, and it does nothing
 * further unless the bake toggle is true. Baking clears the named output layers and rebuilds them.
 * It then writes the extra domain, forces, bars, nodes and spider graph. Only after that, if the
 * export toggle is true, does it select every object and run the Rhino Export command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Policy;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Runtime;
using Rhino.UI;
using Rhino;
using Libra.Core;
using MathNet.Numerics;
using System.Drawing;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Grasshopper component with no outputs; all its work happens as side effects on
    /// RhinoDoc.ActiveDoc. Tolerance is read once from the active document's absolute tolerance at
    /// type initialization, so later changes to that tolerance are not picked up; it is used for
    /// the curve unions and for hatch creation.
    /// </summary>
    public class ModelExportToAI : BaseComponent
    {
        // Fields for access
        public static readonly double Tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

        // Constructie

        public ModelExportToAI() : base("Model Export to Illustrator", "ModelExport", "Model export to Adobe Illustrator", ComponentCategory.Model, Properties.Resources.icon_model_export)
        {
        }
    
        /// <summary>
        /// Start by adding in the area around the input parameter for the result enabling and type
        /// </summary>
        public override void  AddedToDocument(GH_Document document)
        {
            // A toggle is created only when the bake input has no source, so an input that is
            // already wired keeps its source and gets no extra control.
            if (Params.Input[0].SourceCount == 0) { // when the area has yet to be filled
                // Layout is recomputed first so that the input pivot read below reflects the
                // component's current position on the canvas.
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
            
                var toggle = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                document.AddObject(toggle, false); // add toggle to document
                // The toggle must already be in the document before it can be added as this
                // input's wire source.
                Params.Input[0].AddSource(toggle); // add toggle as source
                // Starting at false means a freshly placed component does not bake into the Rhino
                // document until the user flips the toggle.
                toggle.Value = false; // set toggle value

                // place it next to the input
                var pivot = Params.Input[0].Attributes.Pivot;
                // Fixed canvas offsets put the toggle 190 units left of and 11 units above the
                // input's pivot.
                toggle.Attributes.Pivot = new PointF(pivot.X - 190, pivot.Y - 11);
            }

            // Node radius input: a slider is created here only when the input has no source.
            if (Params.Input[3].SourceCount == 0) { // when the area has yet to be filled
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                var slider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                slider.CreateAttributes();
                document.AddObject(slider, false); // add slider to document
                Params.Input[3].AddSource(slider); // add slider as source
                // A domain of 0 to 3 with two decimals, starting at 0.25; because a wired source
                // replaces the registered default, this overrides the 0.5 default of this input.
                slider.Slider.Minimum = 0m; // set slider domain
                slider.Slider.Maximum = 3m; // set slider domain
                slider.Slider.DecimalPlaces = 2; // only two decimalplaces
                slider.SetSliderValue(0.25m); // set slider value

                // place it next to the input
                var pivot = Params.Input[3].Attributes.Pivot;
                slider.Attributes.Pivot = new PointF(pivot.X - 285, pivot.Y - 10);
            }

            // Force scale input: a slider with domain 0 to 3, one decimal place and a start value
            // of 1, which matches the registered default.
            if (Params.Input[4].SourceCount == 0)
            { // when the area has yet to be filled
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                var slider = new Grasshopper.Kernel.Special.GH_NumberSlider();
                slider.CreateAttributes();
                document.AddObject(slider, false); // add slider to document
                Params.Input[4].AddSource(slider); // add slider as source
                slider.Slider.Minimum = 0m; // set slider domain
                slider.Slider.Maximum = 3m; // set slider domain
                slider.Slider.DecimalPlaces = 1; // only one decimal place
                slider.SetSliderValue(1m); // set slider value

                // place it next to the input
                var pivot = Params.Input[4].Attributes.Pivot;
                slider.Attributes.Pivot = new PointF(pivot.X - 278, pivot.Y - 10);
            }

            // The export toggle also starts at false, so adding the component never writes a file
            // on its own.
            if (Params.Input[5].SourceCount == 0)
            { // when the area has yet to be filled
                Attributes.ExpireLayout();
                Attributes.PerformLayout();

                var toggle = new Grasshopper.Kernel.Special.GH_BooleanToggle();
                document.AddObject(toggle, false); // add toggle to document
                Params.Input[5].AddSource(toggle); // add toggle as source
                toggle.Value = false; // set toggle value

                // place it next to the input
                var pivot = Params.Input[5].Attributes.Pivot;
                toggle.Attributes.Pivot = new PointF(pivot.X - 190, pivot.Y - 11);
            }
            // The base call runs last, after all generated sources have been wired.
            base.AddedToDocument(document);
        }

        /// <summary>
        /// Input order defines the indices SolveInstance reads: 0 bake, 1 model, 2 mirror plane, 3
        /// node radius, 4 force scale, 5 export, 6 path, 7 name, 8 graph plane, 9 weights, 10 graph
        /// scale, 11 text height, 12 vertical and 13 radial text distance, 14 additional domain, 15
        /// hatch scale, 16 hatch rotation. Inserting or reordering an input shifts every later
        /// index, both here and in AddedToDocument.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Bake?", "bake", "Bake the geometry of the selected viewport", GH_ParamAccess.item);
            // SolveInstance requires this item to convert to ModelWithDomain and reports an error
            // otherwise.
            pManager.AddGenericParameter("Model",
                "M",
                "The model to export",
                GH_ParamAccess.item);
            pManager.AddPlaneParameter("Mirror plane", "mirror plane", "The plane to mirror the structure; The mirrored structure is not displayed but baked and exported directly to Illustrator",
                GH_ParamAccess.item);
            pManager.AddNumberParameter("Circle radius", "nodal radius", "The circle radius that represents nodes",
                      GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Forces scale", "forces scale", "The scaling factor for the forces",
                      GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter("Export?", "export", "Export the model as .ai",
                GH_ParamAccess.item, false);
            pManager.AddTextParameter("File path",
                "file path",
                "File path of the exported form diagram",
                GH_ParamAccess.item);
            pManager.AddTextParameter("File name",
                "file name",
                "File name of the exported form diagram",
                GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "graph plane", "The spider graph plane",
                      GH_ParamAccess.item);
            // When this list is missing or fails to convert, SolveInstance uses eight weights of
            // 1.0, one per value of the metrics array passed to the graph builder.
            pManager.AddNumberParameter("Weights", "graph weight", "The weight values for the spider graph; To be given as 'gene pool' with 8 inputs",
                      GH_ParamAccess.list);
            pManager.AddNumberParameter("Scale", "graph scale", "Scale the spider graph",
                     GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Height", "text height", "Height; spider graph legend",
                      GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Vertical Distance", "vertical distance", "The vertical distance between the titles and the values",
                      GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Radial Distance", "radial distance", "The radial distance between the graph and the titles",
                      GH_ParamAccess.item, 1.0);
            pManager.AddGenericParameter("Additional domain",
                "D",
                 "An additional domain to export",
                GH_ParamAccess.item);
            pManager.AddNumberParameter("Hatch scale", "htc scale", "The hatch scale",
                GH_ParamAccess.item, 3.0);
            // SolveInstance multiplies this value by π before using it, so the 0.25 default gives
            // 0.25π, about 0.785 radians.
            pManager.AddNumberParameter("Hatch rotation", "htc rotation", "The hatch rotation in radians",
                GH_ParamAccess.item, 0.25);
            // Inputs 0, 1, 3 and 4 stay required. An optional input left empty either falls back
            // to its registered default or leaves the matching variable in SolveInstance at its
            // initial value.
            pManager[2].Optional = true;
            pManager[5].Optional = true; pManager[6].Optional = true; pManager[7].Optional = true; pManager[8].Optional = true;
            pManager[9].Optional = true; pManager[10].Optional = true; pManager[11].Optional = true; pManager[12].Optional = true;
            pManager[13].Optional = true; pManager[14].Optional = true; pManager[15].Optional = true; pManager[16].Optional = true;

            // Every one of the seventeen inputs draws its incoming wires faint.
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint; 
            pManager[1].WireDisplay = GH_ParamWireDisplay.faint; 
            pManager[2].WireDisplay = GH_ParamWireDisplay.faint; 
            pManager[3].WireDisplay = GH_ParamWireDisplay.faint; 
            pManager[4].WireDisplay = GH_ParamWireDisplay.faint; 
            pManager[5].WireDisplay = GH_ParamWireDisplay.faint; 
            pManager[6].WireDisplay = GH_ParamWireDisplay.faint; 
            pManager[7].WireDisplay = GH_ParamWireDisplay.faint; 
            pManager[8].WireDisplay = GH_ParamWireDisplay.faint; 
            pManager[9].WireDisplay = GH_ParamWireDisplay.faint; 
            pManager[10].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[11].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[12].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[13].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[14].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[15].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[16].WireDisplay = GH_ParamWireDisplay.faint;
        }

        /// <summary>
        /// No outputs are registered; the results exist only as baked objects and an exported file.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// All reads and checks finish before any document change, so every early return leaves the
        /// Rhino document untouched.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The message names layers the user must supply; of these, Default_Boundary and
            // Default_Void are looked up during baking.
            Message = "Necessary layers:\n" + "Default_Boundary\nDefault_Void\nDefaultGround\nDefault_Hatch";
            var baking = false;
            // If the bake input delivers nothing, baking stays false and the method ends after
            // computing metrics.
            DA.GetData(0, ref baking);
            if (!GH_Converter.TryGetItem<ModelWithDomain>(DA, 1, out ModelWithDomain model))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The model input is not valid.");
                return;
            }
            // A default Plane has zero axes and is not valid, so when no mirror plane arrives,
            // mirror stays false and no mirrored geometry is baked.
            var mirrorPlane = new Rhino.Geometry.Plane();
            DA.GetData(2, ref mirrorPlane);
            var mirror = mirrorPlane.IsValid;
            // This value serves both as the radius of node and point circles and as the gap left
            // between each force line and its anchor.
            if (!GH_Converter.TryGetItem(DA, 3, out double arrowHeadSize))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The nodal radius is not valid.");
                return;
            }
            if (!GH_Converter.TryGetItem(DA, 4, out double forcesScale))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The scale force input is not valid.");
                return;
            }
            var export = false;
            DA.GetData(5, ref export);
            // Path and name stay empty strings when unwired, and the export step builds its path
            // from them as they are.
            var exportPath = "";
            DA.GetData(6, ref exportPath);
            var fileName = "";
            DA.GetData(7, ref fileName);

            // graph properties
            var myPlane = new Rhino.Geometry.Plane();
            // The graph plane is not checked; if it is unwired, the default plane goes to the
            // graph builder.
            DA.GetData(8, ref myPlane);
            // The fallback holds eight ones, matching the eight entries of gene_pool.
            if (!GH_Converter.TryGetList(DA, 9, out List<double> weights))
            {
                weights = new List<double>() { 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0 };
            }
            if (!GH_Converter.TryGetItem(DA, 10, out double scale))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The scale factor is not valid.");
                return;
            }
            if (!GH_Converter.TryGetItem(DA, 11, out double textHeight))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The height is not valid.");
                return;
            }
            if (!GH_Converter.TryGetItem(DA, 12, out double textVDist))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The text distance is not valid.");
                return;
            }
            if (!GH_Converter.TryGetItem(DA, 13, out double textRDist))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The radial distance is not valid.");
                return;
            }
            // When input 14 is unwired, the baking loops iterate this newly constructed Domain.
            var additionalDomain = new Libra.Core.Domain();
            DA.GetData(14, ref additionalDomain);
            // hatch
            if (!GH_Converter.TryGetItem(DA, 15, out double hatch_scale))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The hatch scale is not valid.");
                return;
            }
            if (!GH_Converter.TryGetItem(DA, 16, out double hatch_rot))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The hatch rotation is not valid.");
                return;
            }
            // ComputeMetrics yields four scalars followed by two items that are each indexed at 0
            // and 1. gene_pool flattens them in that order into eight numbers for
            // BuildSpiderGraph.
            var metrics = model.ComputeMetrics();

            // pack up forces for graph
            var gene_pool = new double[] { metrics.Item1, metrics.Item2, metrics.Item3, metrics.Item4, metrics.Item5[0], metrics.Item5[1], metrics.Item6[0], metrics.Item6[1] };
            // Everything below runs only when the bake toggle is true. Export is nested here too,
            // so exporting without baking is not possible.
            if (baking)
            {
                // set active layer to "Default"
                var defLyr = RhinoDoc.ActiveDoc.Layers.FindName("Default").Index;
                // Index is read directly from the lookup, so the document must contain a layer
                // named Default. It is made current before the cleanup, because Rhino does not
                // delete the current layer.
                RhinoDoc.ActiveDoc.Layers.SetCurrentLayerIndex(defLyr, true);

                // delete all previous layers
                foreach (var lyr in RhinoDoc.ActiveDoc.Layers)
                {
                    var lyrName = lyr.Name;
                    // Locked layers and a layer named exactly Default_ are skipped, so their
                    // objects survive a rebake.
                    if (lyrName.Equals("Default_") || lyr.IsLocked)
                        continue;
                    // Only these fixed names are cleared, so each bake replaces the previous one
                    // instead of stacking on top of it. The list also contains names that this
                    // method does not recreate.
                    if (lyrName.Equals("D_GEOMETRY_ADD_IN") || lyrName.Equals("D_GEOMETRY_ADD_OUT") || lyrName.Equals("D_GEOMETRY_ADD_HATCH") ||
                        lyrName.Equals("D_GEOMETRY_IN") || lyrName.Equals("D_GEOMETRY_OUT") ||
                        lyrName.Equals("F_GEOMETRY_INTERNAL") || lyrName.Equals("F_GEOMETRY_EXTERNAL") || lyrName.Equals("F_GEOMETRY_PLAINLINE") ||
                        lyrName.Equals("F_GEOMETRY_ARROWHEAD") || lyrName.Equals("B_GEOMETRY_COMPRESSION") || lyrName.Equals("B_GEOMETRY_TENSION") ||
                        lyrName.Equals("N_GEOMETRY") || lyrName.Equals("M_VIZ_GRID") || lyrName.Equals("M_VIZ_AXES") ||
                        lyrName.Equals("M_VIZ_RESULT") || lyrName.Equals("M_VIZ_LEGEND") )
                    {
                        var lyrObjs = RhinoDoc.ActiveDoc.Objects.FindByLayer(lyr);
                        foreach (var obj in lyrObjs)
                        {
                            // The layer's objects are deleted first, so the layer is empty when
                            // its own deletion is requested.
                            RhinoDoc.ActiveDoc.Objects.Delete(obj, true, true);
                        }
                        RhinoDoc.ActiveDoc.Layers.Delete(lyr);
                    }
                }
                // now add new layers
                var parentLayers = new string[] { "00_GRAPH", "01_FORCES", "02_BARS", "03_NODES", "04_ADD_DOMAIN" };
                // Parent layers are created before the sublayers, because each sublayer looks up
                // its parent by name right after it is added.
                foreach (var newLyr in parentLayers)
                {
                    RhinoDoc.ActiveDoc.Layers.Add(newLyr, System.Drawing.Color.FromArgb(0, 0, 0));
                }
                // sublayers with color and parent ID
                var subLayerProps = new Dictionary<string, Tuple<int[], string>>();
                // graph is black
                subLayerProps.Add("M_VIZ_GRID", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "00_GRAPH"));
                subLayerProps.Add("M_VIZ_AXES", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "00_GRAPH"));
                subLayerProps.Add("M_VIZ_RESULT", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "00_GRAPH"));
                subLayerProps.Add("M_VIZ_LEGEND", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "00_GRAPH"));
                // forces
                subLayerProps.Add("F_GEOMETRY_EXTERNAL", new Tuple<int[], string>(new int[3] { 0, 127, 0 }, "01_FORCES"));
                subLayerProps.Add("F_GEOMETRY_INTERNAL", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "01_FORCES"));
                // bars
                subLayerProps.Add("B_GEOMETRY_COMPRESSION", new Tuple<int[], string>(new int[3] { 0, 0, 255 }, "02_BARS"));
                subLayerProps.Add("B_GEOMETRY_TENSION", new Tuple<int[], string>(new int[3] { 255, 0, 0 }, "02_BARS"));
                // nodes
                subLayerProps.Add("N_GEOMETRY", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "03_NODES"));

                // hatches and plylines
                subLayerProps.Add("D_GEOMETRY_ADD_HATCH", new Tuple<int[], string>(new int[3] { 0, 0, 0}, "04_ADD_DOMAIN"));
                subLayerProps.Add("D_GEOMETRY_ADD_OUT", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "04_ADD_DOMAIN"));
                subLayerProps.Add("D_GEOMETRY_ADD_IN", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "04_ADD_DOMAIN"));

                // create sublayers with parentlayer
                foreach (var pair in subLayerProps)
                {
                    // Each entry maps a sublayer name to an RGB color and a parent name; for
                    // example, B_GEOMETRY_TENSION gets color (255, 0, 0) under 02_BARS. The parent
                    // id is assigned on the layer found by name just after it is added.
                    RhinoDoc.ActiveDoc.Layers.Add(pair.Key, System.Drawing.Color.FromArgb(pair.Value.Item1[0], pair.Value.Item1[1], pair.Value.Item1[2]));
                    RhinoDoc.ActiveDoc.Layers.FindName(pair.Key).ParentLayerId = RhinoDoc.ActiveDoc.Layers.FindName(pair.Value.Item2).Id;
                }

                // baking layers and attributes
                ObjectAttributes oa_forcesE = new ObjectAttributes(), oa_forcesI = new ObjectAttributes();
                // There is one attribute object per output category, each tied to its layer below.
                // The Name of each is overwritten before every add, so a baked object carries the
                // counter value current at its add.
                ObjectAttributes oa_barsCompre = new ObjectAttributes(), oa_barsTens = new ObjectAttributes();
                var oa_node = new ObjectAttributes();
                ObjectAttributes oa_grd_graph = new ObjectAttributes(), oa_axes_graph = new ObjectAttributes();
                ObjectAttributes oa_plys_graph = new ObjectAttributes(), oa_texts = new ObjectAttributes();
                ObjectAttributes oa_bound = new ObjectAttributes(), oa_void = new ObjectAttributes();
                ObjectAttributes oa_add_void_hatch = new ObjectAttributes(), oa_add_void_reg = new ObjectAttributes(), oa_add_void_seg = new ObjectAttributes();
                // geometry
                try
                {
                    // Default_Void may be missing: any failure in this lookup is swallowed, and
                    // oa_void's layer index is left as it was.
                    oa_void.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("Default_Void").Index;
                }
                catch
                {
                }
                // Unlike Default_Void, this lookup has no guard, so the document must contain
                // Default_Boundary.
                oa_bound.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("Default_Boundary").Index;
                // add domain
                oa_add_void_hatch.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("D_GEOMETRY_ADD_HATCH").Index;
                oa_add_void_seg.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("D_GEOMETRY_ADD_IN").Index;
                oa_add_void_reg.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("D_GEOMETRY_ADD_OUT").Index;
                // forces
                oa_forcesE.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("F_GEOMETRY_EXTERNAL").Index;
                oa_forcesI.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("F_GEOMETRY_INTERNAL").Index;
                // bars
                oa_barsCompre.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("B_GEOMETRY_COMPRESSION").Index;
                oa_barsTens.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("B_GEOMETRY_TENSION").Index;
                // nodes
                oa_node.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("N_GEOMETRY").Index;
                // graph
                oa_grd_graph.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("M_VIZ_GRID").Index;
                oa_axes_graph.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("M_VIZ_AXES").Index;
                oa_plys_graph.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("M_VIZ_RESULT").Index;
                oa_texts.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("M_VIZ_LEGEND").Index;

                // mirror stuff and transform matrix
                if (model.Designdomain.isPlanar)
                {
                    // Mirrored region unions are made only for planar design domains with a valid
                    // mirror plane. The forces, bars and nodes below are mirrored whenever the
                    // plane is valid, whatever the planarity.
                    if (mirror)
                    {
                        var T = Rhino.Geometry.Transform.Mirror(mirrorPlane);
                        var attrList = new List<Rhino.Geometry.Curve>();
                        foreach (var reg in model.Designdomain.FlatRegionsIn)
                        {
                            // Both the original region and its mirror image go into the list, so
                            // the union can merge the two halves into one outline.
                            var clone = reg.DuplicateCurve(); // clone planar curve
                            clone.Transform(T); // transform clone
                            attrList.Add(reg);
                            attrList.Add(clone);
                        }
                        // Only the first curve of the union is baked. If the regions do not join,
                        // the remaining pieces are dropped; without inner regions nothing is baked.
                        var final = Rhino.Geometry.Curve.CreateBooleanUnion(attrList, Tolerance);
                        if (final.Length > 0) RhinoDoc.ActiveDoc.Objects.AddCurve(final[0], oa_bound);
                        // outside regs
                        var attrList2 = new List<Rhino.Geometry.Curve>();
                        foreach (var reg in model.Designdomain.FlatRegionsOut)
                        {
                            var clone = reg.DuplicateCurve(); // clone planar curve
                            clone.Transform(T); // transform clone
                            attrList2.Add(reg);
                            attrList2.Add(clone);
                        }
                        if (attrList2.Any())
                        {
                            // The outer regions and their mirrors are unioned the same way, and
                            // the first resulting curve is baked with the Default_Void attributes.
                            var final2 = Rhino.Geometry.Curve.CreateBooleanUnion(attrList2, Tolerance)[0];
                            RhinoDoc.ActiveDoc.Objects.AddCurve(final2, oa_void);
                        }
                    }
                }

                // The mirror plane is converted to equation form once, and CompGeometry.MirrorPt
                // reuses it for every force, bar and node reflection.
                var plane_eq = CompGeometry.PlaneAsEquation(mirrorPlane);

                // update viewport and get camera dir
                var activeView = RhinoDoc.ActiveDoc.Views.ActiveView;
                // The view is redrawn before its camera direction is read. That direction becomes
                // the normal of every node and point circle, so the circles lie square to the
                // active view.
                activeView.Redraw();

                var viewport = activeView.ActiveViewport;
                var camDir = viewport.CameraDirection;

                // additional geometry (analysis)
                var counter_p = 0;

                // placing a bit of chaos into geometry objects by adding an index to the name
                var counter_hatch = 0;
                // Each inner region of the extra domain is baked on D_GEOMETRY_ADD_IN and then
                // filled with the Hatch1 pattern. The hatch is exploded and its pieces are baked
                // as separate curves on D_GEOMETRY_ADD_HATCH, so the fill reaches the export as
                // plain curves.
                foreach (var addHatch in additionalDomain.FlatRegionsIn)
                {
                    oa_add_void_seg.Name = "AddDomainRegIn_" + counter_p;
                    counter_p++;
                    RhinoDoc.ActiveDoc.Objects.AddCurve(addHatch, oa_add_void_seg);
                    // The pattern is found by name, so the document must contain a hatch pattern
                    // called Hatch1.
                    var ht = RhinoDoc.ActiveDoc.HatchPatterns.Find("Hatch1", true);
                    // Rotation is hatch_rot times π, so 0.25 gives about 0.785 radians. Only the
                    // first hatch returned by Hatch.Create is used.
                    var ht_obj = Hatch.Create(addHatch, ht, hatch_rot * Math.PI, hatch_scale, Tolerance)[0];
                    var cvs = ht_obj.Explode();
                    foreach (Rhino.Geometry.Curve cv in cvs)
                    {
                        // counter_hatch is not reset per region, so names keep counting across
                        // regions: two regions exploding into 3 and 2 pieces produce
                        // AddDomainHatch_0 to AddDomainHatch_4.
                        oa_add_void_hatch.Name = "AddDomainHatch_" + counter_hatch;
                        counter_hatch++;
                        RhinoDoc.ActiveDoc.Objects.AddCurve(cv, oa_add_void_hatch);
                    }
                }
                var counter_reg = 0;
                // Outer regions use oa_add_void_reg, which points at D_GEOMETRY_ADD_OUT.
                foreach (var addReg in additionalDomain.FlatRegionsOut)
                {
                    oa_add_void_reg.Name = "AddDomainRegOut_" + counter_reg;
                    counter_reg++;
                    RhinoDoc.ActiveDoc.Objects.AddCurve(addReg, oa_add_void_reg);
                }
                var counter_segin = 0;
                // In-segments share the D_GEOMETRY_ADD_IN attributes and out-segments the
                // D_GEOMETRY_ADD_OUT attributes used by the regions; only the name prefix differs.
                foreach (var addSeg in additionalDomain.SegmentsIn)
                {
                    oa_add_void_seg.Name = "AddDomainSegIn_" + counter_segin;
                    counter_segin++;
                    RhinoDoc.ActiveDoc.Objects.AddCurve(addSeg, oa_add_void_seg);
                }
                var counter_segout = 0;
                foreach (var addSeg in additionalDomain.SegmentsOut)
                {
                    oa_add_void_reg.Name = "AddDomainSegOut_" + counter_segout;
                    counter_segout++;
                    RhinoDoc.ActiveDoc.Objects.AddCurve(addSeg, oa_add_void_reg);
                }
                var counter_pin = 0;
                // Domain points become circles of the node radius, square to the camera, on the
                // ADD_IN or ADD_OUT layer.
                foreach (var addPointIn in additionalDomain.PointsIn)
                {
                    oa_add_void_seg.Name = "AddDomainPtIn_" + counter_pin;
                    counter_pin++;
                    RhinoDoc.ActiveDoc.Objects.AddCircle(new Rhino.Geometry.Circle(new Rhino.Geometry.Plane(addPointIn, camDir), arrowHeadSize), oa_add_void_seg);
                }
                var counter_pout = 0;
                foreach (var addPointOut in additionalDomain.PointsOut)
                {
                    oa_add_void_reg.Name = "AddDomainPtOut_" + counter_pout;
                    counter_pout++;
                    RhinoDoc.ActiveDoc.Objects.AddCircle(new Rhino.Geometry.Circle(new Rhino.Geometry.Plane(addPointOut, camDir), arrowHeadSize), oa_add_void_reg);
                }

                // Internal and external forces keep separate counters, so each kind has its own
                // Force_0, Force_1 sequence.
                var counter_force_ext = 0; var counter_force_int = 0;
                foreach (var force in model.Forces)
                {
                    // external forces
                    Rhino.Geometry.Point3d forceStart;
                    Rhino.Geometry.Point3d forceEnd;
                    // Both branches draw a line of length Magnitude × forcesScale that is kept one
                    // node radius from the anchor. With magnitude 2, scale 1 and radius 0.25, a
                    // non-pushing force runs from 0.25 to 2.25 along Direction away from the
                    // anchor. A pushing force runs from 2.25 to 0.25 on the opposite side, ending
                    // just outside the node circle.
                    if (!force.IsPushing) // flip force direction
                    {
                        forceStart = force.Anchor.Coord + force.Direction * arrowHeadSize;
                        forceEnd = force.Anchor.Coord + force.Direction * (force.Magnitude * forcesScale + arrowHeadSize);
                    }
                    else
                    {
                        forceStart = force.Anchor.Coord - force.Direction * (force.Magnitude * forcesScale + arrowHeadSize);
                        forceEnd = force.Anchor.Coord - force.Direction * arrowHeadSize;
                    }
                    // what kind of load
                    if (model.Temp.Contains(force.Id))
                    {
                        // Forces whose Id appears in model.Temp go to F_GEOMETRY_INTERNAL; all
                        // others go to F_GEOMETRY_EXTERNAL.
                        oa_forcesI.Name = "Force_" + counter_force_int;
                        counter_force_int++;
                        RhinoDoc.ActiveDoc.Objects.AddLine(forceStart, forceEnd, oa_forcesI);
                        if (mirrorPlane.IsValid)
                        {
                            // Each endpoint is reflected on its own to form the mirrored line,
                            // which is baked with the same attributes and name as the original.
                            var startFlipped = CompGeometry.MirrorPt(forceStart, plane_eq);
                            var endFlipped = CompGeometry.MirrorPt(forceEnd, plane_eq);
                            RhinoDoc.ActiveDoc.Objects.AddLine(startFlipped, endFlipped, oa_forcesI);
                        }
                    }
                    else
                    {
                        oa_forcesE.Name = "Force_" + counter_force_ext;
                        counter_force_ext++;
                        RhinoDoc.ActiveDoc.Objects.AddLine(forceStart, forceEnd, oa_forcesE);
                        if (mirrorPlane.IsValid)
                        {
                            var startFlipped = CompGeometry.MirrorPt(forceStart, plane_eq);
                            var endFlipped = CompGeometry.MirrorPt(forceEnd, plane_eq);
                            RhinoDoc.ActiveDoc.Objects.AddLine(startFlipped, endFlipped, oa_forcesE);
                        }
                    }

                }

                // get bar attributes
                var counter_bars = 0;

                foreach (var bar in model.Bars)
                {
                    var startPt = bar.Form_a.Coord;

                    var endPt = bar.Form_b.Coord;

                    // Compression bars go to the blue compression layer and every other bar to the
                    // red tension layer.
                    if (bar.isInCompression)
                    {
                        oa_barsCompre.Name = "CompressionBar_" + counter_bars;
                        RhinoDoc.ActiveDoc.Objects.AddLine(startPt, endPt, oa_barsCompre);
                        if (mirrorPlane.IsValid)
                        {
                            var startFlipped = CompGeometry.MirrorPt(startPt, plane_eq);
                            var endFlipped = CompGeometry.MirrorPt(endPt, plane_eq);
                            RhinoDoc.ActiveDoc.Objects.AddLine(startFlipped, endFlipped, oa_barsCompre);
                        }
                    }
                    else
                    {
                        oa_barsTens.Name = "TensionBar_" + counter_bars;
                        RhinoDoc.ActiveDoc.Objects.AddLine(startPt, endPt, oa_barsTens);
                        if (mirrorPlane.IsValid)
                        {
                            var startFlipped = CompGeometry.MirrorPt(startPt, plane_eq);
                            var endFlipped = CompGeometry.MirrorPt(endPt, plane_eq);
                            RhinoDoc.ActiveDoc.Objects.AddLine(startFlipped, endFlipped, oa_barsTens);
                        }
                    }
                    // counter_bars advances for every bar, so the two kinds share one numbering:
                    // bars 0 and 2 in compression with bar 1 in tension yield CompressionBar_0,
                    // TensionBar_1 and CompressionBar_2.
                    counter_bars++;
                }

                // get node attributes
                var counter_nodes = 0;
                foreach (var node in model.NodesInFormDiagram)
                {
                    if (counter_nodes < model.NodesInFormDiagram.Length)
                    {
                        oa_node.Name = "NodeCircle_" + counter_nodes;
                        // Each node becomes a circle of the node radius, in a plane through the
                        // node whose normal is the camera direction.
                        RhinoDoc.ActiveDoc.Objects.AddCircle(new Rhino.Geometry.Circle(new Rhino.Geometry.Plane(node.Coord, camDir), arrowHeadSize), oa_node);
                        if (mirrorPlane.IsValid)
                        {
                            var nodeFlipped = CompGeometry.MirrorPt(node.Coord, plane_eq);
                            RhinoDoc.ActiveDoc.Objects.AddCircle(new Rhino.Geometry.Circle(new Rhino.Geometry.Plane(nodeFlipped, camDir), arrowHeadSize), oa_node);
                        }
                    }
                    counter_nodes++;
                }

                // add spider graph
                var graphElements = HelpFunctions.BuildSpiderGraph(gene_pool, weights.ToArray(), myPlane, model.GetBoundingBoxProperties().Item2, scale,textHeight,textVDist,textRDist);

                // graph polylines
                var counter_grid = 0;
                // BuildSpiderGraph, given gene_pool, the weights, the graph plane, a bounding box
                // value of the model, the scale and the three text settings, returns a tuple.
                // Item1 holds grid polylines, Item2 axis point pairs, Item3 the result polyline
                // and Item5 text entities; each group is baked on its own M_VIZ layer.
                foreach (var line in graphElements.Item1)
                {
                    oa_grd_graph.Name = "GraphPolygons" + counter_grid;
                    RhinoDoc.ActiveDoc.Objects.AddPolyline(line, oa_grd_graph);
                    counter_grid++;
                }
                var counter_axes = 0;
                foreach (var line in graphElements.Item2)
                {
                    oa_axes_graph.Name = "GraphAxes" + counter_axes;
                    // Each axis is stored as a point pair, and it is baked as a line from its
                    // first to its second point.
                    RhinoDoc.ActiveDoc.Objects.AddLine(line[0], line[1], oa_axes_graph);
                    counter_axes++;
                }

                // graph results
                oa_plys_graph.Name = "GraphRes";
                // The result is one polyline, baked under the single name GraphRes.
                RhinoDoc.ActiveDoc.Objects.AddPolyline(graphElements.Item3, oa_plys_graph);

                // pack up specialized properties for closed polyline titles
                var font = new Rhino.DocObjects.Font("Open Sans Condensed", Rhino.DocObjects.Font.FontWeight.Light, Rhino.DocObjects.Font.FontStyle.Unset, false, false);
                // Titles are turned into curves with this dimension style, so the font and text
                // height set here decide the shape and size of the outlines.
                var dimStyle = new Rhino.DocObjects.DimensionStyle();
                dimStyle.Font = font;
                dimStyle.TextHeight = textHeight;
                var counter_titles = 0;
                foreach (var txt in graphElements.Item5)
                {
                    oa_texts.Name = "GraphLegendTitles" + counter_titles;
                    // Converting text to curves bakes the legend as geometry instead of text
                    // objects.
                    var overlines = txt.CreateCurves(dimStyle, false, 1, 0);
                    foreach (var tline in overlines)
                    {
                        RhinoDoc.ActiveDoc.Objects.AddCurve(tline, oa_texts);
                        // The name is set once per title but the counter advances per curve, so a
                        // first title of 3 curves is named GraphLegendTitles0 and the next title
                        // GraphLegendTitles3.
                        counter_titles++;
                    }
                }

                // SELECT EVERYTHING
                var layerObjects = new List<RhinoObject>();
                if (export)
                {
                    // Objects found on every layer of the document are gathered, including objects
                    // not baked in this run, and all of them are selected for the export.
                    foreach (var lyr in RhinoDoc.ActiveDoc.Layers)
                    {
                        layerObjects.AddRange(RhinoDoc.ActiveDoc.Objects.FindByLayer(lyr));
                    }

                    for (var i = 0; i < layerObjects.Count; i++)
                    {
                        layerObjects[i].Select(true);
                    }

                    // With exportPath dir and fileName form, the path becomes dir\form.ai; the .ai
                    // extension tells the Export command which format to write.
                    string path = exportPath + @"\" + fileName + ".ai";
                    // Quotes and line breaks are removed because the path is embedded in a quoted
                    // script string, where a quote would end the argument and a newline would act
                    // as Enter.
                    path = path.Replace("\"", "").Replace("\r", "").Replace("\n", "");

                    // The dash prefix runs Export in its command-line form. The path is passed
                    // quoted, _Enter accepts the remaining options, and false runs the script
                    // without echoing it.
                    RhinoApp.RunScript("-_Export\n\"" + path + "\"\n _Enter", false);
                }
            }
        }

        /// <summary>
        /// Exposure in tap
        /// </summary>
        public override GH_Exposure Exposure { get => GH_Exposure.quinary; }

        /// <summary>
        /// This GUID identifies the component in saved definitions and must stay constant, or files
        /// that reference it can no longer find it.
        /// </summary>
        public override Guid ComponentGuid { get => new Guid("d4b3243e-a8d4-4ba8-bccf-f0204ba7a13c"); }
    }
}
