/*
 * Implements a Grasshopper component that replays a structural model's recorded history up to a
 * point chosen by a t value and draws that state into the active Rhino document. SolveInstance
 * splits t into a whole step and a fraction and sends both to the outputs. It rebuilds a stepped
 * model by applying the recorded policy and force entries in order, and keeps a snapshot of the
 * state before the last applied step. When bake is on, it clears a fixed set of layers, re-creates
 * a layer tree, and draws nodes, bars and force arrows facing the current camera, with the bars of
 * an unfinished step drawn part-grown. When export is also on, it selects every object and runs
 * Rhino's scripted export to an .ai file whose name encodes the step. AddedToDocument wires
 * default toggles and sliders to empty inputs when the component is first placed.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;


namespace Libra.GH_Integration
{
    /// <summary>
    /// Grasshopper component with nine inputs and two outputs. Its solve both reports the replay
    /// position and, optionally, writes geometry into the active Rhino document.
    /// </summary>
    public class ModelExportToAIAnimated : BaseComponent
    {
        /// <summary>
        /// Passes the display name, nickname, description, ribbon category and icon to
        /// BaseComponent.
        /// </summary>
        public ModelExportToAIAnimated()
          : base("Model Export to Illustrator (animated)", "ModelExport",
              "Model export to Adobe Illustrator",
              ComponentCategory.Model,
              Properties.Resources.icon_question)
        { }

        /// <summary>
        /// Static, so it is read once from whichever document is active when the class is first
        /// used, and keeps that value afterwards. It serves as the distance threshold for curve
        /// intersections and for deciding whether two bar endpoints coincide.
        /// </summary>
        public static readonly double Tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

        /// <summary>
        /// Runs when the component is placed on the canvas. For each of inputs 0, 2, 3, 4 and 5
        /// that has no wire yet, it creates a toggle or slider, adds it to the document, wires it
        /// and sets a default. Each control is placed to the left of the input's grip, then the
        /// base handler runs.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            // Auto create and link default boolean toggle
            if (this.Params.Input[0].SourceCount == 0)
            {
                // Recomputing the layout first makes the input grip pivots current, so the new
                // control is placed against the grip's real position.
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                GH_BooleanToggle bakeToggleComponent = new GH_BooleanToggle();
                // The toggle must be in the document before it can serve as a wired source for the
                // input.
                document.AddObject(bakeToggleComponent, false);
                Params.Input[0].AddSource(bakeToggleComponent);
                // Bake starts off, so nothing is written to the Rhino document until the user
                // switches it on.
                bakeToggleComponent.Value = false;
                System.Drawing.PointF toggleBakeComponentPivot = Params.Input[0].Attributes.Pivot;
                // Places the toggle 170 units left of and 11 units above the bake input's grip.
                bakeToggleComponent.Attributes.Pivot = new PointF(toggleBakeComponentPivot.X - 170, toggleBakeComponentPivot.Y - 11f);
            }
            // Auto create and link default t param slider
            if (this.Params.Input[2].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                GH_NumberSlider tSlider = new GH_NumberSlider();
                // The slider needs its attributes created before its pivot can be set further
                // down.
                tSlider.CreateAttributes();
                document.AddObject(tSlider, false);
                Params.Input[2].AddSource(tSlider);
                // The range 0 to 1 with three decimals lets t move in steps of 0.001. The starting
                // value 0 shows the model before any recorded step.
                tSlider.Slider.Minimum = 0;
                tSlider.Slider.Maximum = 1;
                tSlider.Slider.DecimalPlaces = 3;
                tSlider.SetSliderValue(0);
                PointF tSliderPivot = Params.Input[2].Attributes.Pivot;
                tSlider.Attributes.Pivot = new PointF(tSliderPivot.X - 310, tSliderPivot.Y - 10);
            }
            // Auto create and link default toggle 
            if (this.Params.Input[3].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                // Same pattern as the bake toggle, for the export input. Export starts off, so no
                // file is written by default.
                GH_BooleanToggle exportToggleComponent = new GH_BooleanToggle();
                document.AddObject(exportToggleComponent, false);
                Params.Input[3].AddSource(exportToggleComponent);
                exportToggleComponent.Value = false;
                System.Drawing.PointF toggleExportComponentPivot = Params.Input[3].Attributes.Pivot;
                exportToggleComponent.Attributes.Pivot = new PointF(toggleExportComponentPivot.X - 170, toggleExportComponentPivot.Y - 11f);
            }
            // Auto create and link default nodal radius slider
            if (this.Params.Input[4].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                // Slider for the node circle radius. This radius also sets how far every force
                // line and trimmed bar stays back from a node.
                GH_NumberSlider nodalRadiusSlider = new GH_NumberSlider();
                nodalRadiusSlider.CreateAttributes();
                document.AddObject(nodalRadiusSlider, false);
                Params.Input[4].AddSource(nodalRadiusSlider);
                nodalRadiusSlider.Slider.Minimum = 0;
                nodalRadiusSlider.Slider.Maximum = 3;
                nodalRadiusSlider.Slider.DecimalPlaces = 2;
                // Starts at 0.25 within 0 to 3. Once wired, this replaces the 0.5 default the
                // input registers for itself.
                nodalRadiusSlider.SetSliderValue((decimal)0.25);

                PointF fdSliderPivot = Params.Input[4].Attributes.Pivot;
                nodalRadiusSlider.Attributes.Pivot = new PointF(fdSliderPivot.X - 310, fdSliderPivot.Y - 10);
            }
            // Auto create and link default nodal forces scale slider
            if (this.Params.Input[5].SourceCount == 0)
            {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                // Slider for the factor that multiplies each force magnitude into a drawn line
                // length. It ranges from 0 to 3 with one decimal and starts at 1.
                GH_NumberSlider forcesScaleSlider = new GH_NumberSlider();
                forcesScaleSlider.CreateAttributes();
                document.AddObject(forcesScaleSlider, false);
                Params.Input[5].AddSource(forcesScaleSlider);
                forcesScaleSlider.Slider.Minimum = 0;
                forcesScaleSlider.Slider.Maximum = 3;
                forcesScaleSlider.Slider.DecimalPlaces = 1;
                forcesScaleSlider.SetSliderValue(1);

                PointF fdSliderPivot = Params.Input[6].Attributes.Pivot;
                forcesScaleSlider.Attributes.Pivot = new PointF(fdSliderPivot.X - 310, fdSliderPivot.Y - 10);
            }

            // Called after the wiring so the base handling sees the component with its new sources
            // in place.
            base.AddedToDocument(document);
        }

        /// <summary>
        /// The order of registration fixes the indices that AddedToDocument and SolveInstance read:
        /// 0 bake, 1 model, 2 t, 3 export, 4 radius, 5 force scale, 6 arrowhead size, 7 folder, 8
        /// file name. Reordering these silently breaks both methods.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Bake?", "bake", "Bake the geometry of the selected viewport", GH_ParamAccess.item);
            // Generic so it can carry the model object. SolveInstance converts it to a
            // ModelWithDomain and stops with a warning if that fails.
            pManager.AddGenericParameter("ModelWithDomain", "M", "The model with domain", GH_ParamAccess.item);
            pManager.AddNumberParameter("t param", "t", "The t param along the bar", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Export?", "export", "Export the model as .ai", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Sphere radius", "nodal radius", "The sphere radius that represents nodes", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Forces scale", "forces scale", "The scaling factor for the forces", GH_ParamAccess.item, 1.0);
            // The arrowhead size is a plain length in model units. It is used unscaled by the
            // force scale, so arrowheads keep their size as the lines grow or shrink.
            pManager.AddNumberParameter("Arrowhead size", "arrow size", "The arrowhead size", GH_ParamAccess.item, 25.0);
            pManager.AddTextParameter("File path", "file path", "File path of the exported form diagram", GH_ParamAccess.item);
            pManager.AddTextParameter("File name", "file name", "File name of the exported form diagram", GH_ParamAccess.item);

            // Only export, arrowhead size, folder and file name are optional. Missing data on
            // those does not block the solve, and they fall back to their registered defaults or
            // to empty strings.
            pManager[3].Optional = true;
            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;
            // All nine input wires are drawn faint on the canvas.
            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[1].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[2].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[3].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[4].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[5].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[6].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[7].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[8].WireDisplay = GH_ParamWireDisplay.faint;
        }

        /// <summary>
        /// Output 0 is the whole step reached by t and output 1 is the fraction of the next step.
        /// These are the same two values that steer the drawing.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Step", "S", "The transformation step", GH_ParamAccess.item);
            pManager.AddNumberParameter("t param", "t", "The t param along the step", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads all inputs, computes the replay position, and rebuilds the model state by
        /// reapplying history entries. Only when bake is true does it touch the Rhino document. The
        /// outputs are set before any drawing, so they update even with bake off.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Display elements
            bool bake = false;
            // Left false when the input holds no data, which skips every document change below.
            DA.GetData(0, ref bake);

            //Retrieving the updated model
            Core.ModelWithDomain model = null;
            // The model is required; without it the method warns and returns before any output is
            // set.
            if (!GH_Converter.TryGetItem(DA, 1, out model)) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model input is not valid."); return; }

            //t param input
            double t_param = 0;
            // The success of reading t is not checked here, unlike the model, radius and scale
            // inputs.
            GH_Converter.TryGetItem(DA, 2, out t_param);

            //Export model
            bool export = false;
            DA.GetData(3, ref export);

            //Node display
            double nodeDisplayRadius = 0;
            // The radius is used in almost every drawn point, so an unreadable value ends the
            // solve with a warning.
            if (!GH_Converter.TryGetItem(DA, 4, out nodeDisplayRadius)) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The nodal radius is not valid."); return; }

            //Forces display
            double forceDisplayScale = 0;
            // Multiplies every force magnitude into a line length, so it is required like the
            // radius.
            if (!GH_Converter.TryGetItem(DA, 5, out forceDisplayScale)) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The scale force input is not valid."); return; }

            //Arrowhead display
            double ArrowheadSize = 0;
            // Not checked. When nothing is wired, the registered default of 25 applies.
            GH_Converter.TryGetItem(DA, 6, out ArrowheadSize);

            //File path
            string filePath = "";
            // Folder and name stay empty strings when absent. They are only used to build the
            // export path.
            DA.GetData(7, ref filePath);

            //File name
            string fileName = "";
            DA.GetData(8, ref fileName);

            // The number of recorded history entries scales t into a step number.
            int nRawSteps = model.PoliciesHistory.Count;
            // The replay position is split into a whole step and a fraction. For example, t = 0.35
            // over 10 recorded steps gives step = 3.5, integerStep = 3 and fd = 3.5 - 3 = 0.5. The
            // fraction drives how far the bars of the next step have grown.
            double step = t_param * nRawSteps;
            // The cast truncates toward zero, so the whole part is kept and the rest goes to fd.
            // For example, t = 0.5 over 10 entries gives step 5.0, integerStep 5 and fd 0, which
            // is a finished step.
            int integerStep = (int)step;
            double fd = step - integerStep;

            // Both outputs are written here, ahead of the replay and drawing, so they reflect t
            // regardless of bake.
            DA.SetData(0, integerStep);
            DA.SetData(1, fd);

            // The replay reads PoliciesHistory and ForcesHistory from this model built from the
            // input.
            Core.ModelWithDomain modelCopy = new Core.ModelWithDomain(model);

            // The stepped model starts from the initial state and is moved forward one history
            // entry at a time.
            Core.ModelWithDomain modelStepd = new Core.ModelWithDomain(modelCopy.InitialModel);
            // Holds the state just before the last applied step. It is replaced either on the next
            // line or inside the loop.
            Core.ModelWithDomain savedModel = new Core.ModelWithDomain();

            // With no step reached, the snapshot is the initial state itself.
            if (integerStep == 0) savedModel = new Core.ModelWithDomain(modelStepd);

            // Gives the stepped model its own initial-state model built from the copy's initial
            // model.
            modelStepd.InitialModel = new Core.ModelWithDomain(modelCopy.InitialModel);

            // Applies entries 1 through integerStep in order. Entry 0 is not replayed because the
            // stepped model already starts from the initial state. For integerStep = 3, entries 1,
            // 2 and 3 are applied, and the snapshot is taken at i = 3 before entry 3 runs, so it
            // holds the state after entries 1 and 2.
            for (int i = 1; i < integerStep + 1; i++)
            {
                // Taken before the update on the last pass, so savedModel lags the stepped model
                // by exactly one step.
                if (i == integerStep && integerStep != 0) savedModel = new Core.ModelWithDomain(modelStepd);

                // Each step records its policy entry first, then its rebuild info, and only then
                // updates the model with that step's forces. The three calls use the same index i
                // and run in this order for every step.
                modelStepd.UpdatePoliciesHistory(modelCopy.PoliciesHistory[i].Item1, modelCopy.PoliciesHistory[i].Item2, modelCopy.PoliciesHistory[i].Item3,
                                                modelCopy.PoliciesHistory[i].Item4, modelCopy.PoliciesHistory[i].Item5, modelCopy.PoliciesHistory[i].Item6, modelCopy.PoliciesHistory[i].Item7);

                modelStepd.SaveRebuildInfo(modelCopy.ForcesHistory[i]);

                // Items 4 and 5 of the policy tuple are passed both to the history record and to
                // the model update.
                modelStepd.UpdateModel(modelCopy.ForcesHistory[i], modelCopy.PoliciesHistory[i].Item4, modelCopy.PoliciesHistory[i].Item5);
            }

            // Everything from here to the end of the method runs only with bake on. It rewrites
            // the Rhino document on every solve, so moving the t slider redraws the geometry each
            // time.
            if (bake)
            {
                // Delete previous layers
                int currentLayer = Rhino.RhinoDoc.ActiveDoc.Layers.FindName("Default").Index;
                Rhino.RhinoDoc.ActiveDoc.Layers.SetCurrentLayerIndex(currentLayer, true);

                // Delete all geometry
                foreach (Rhino.DocObjects.Layer rhinoLayer in Rhino.RhinoDoc.ActiveDoc.Layers)
                {
                    // Layers named "Default_" and locked layers are left alone, together with
                    // their objects.
                    if (rhinoLayer.Name == "Default_" || rhinoLayer.IsLocked) continue;
                    // The listed layers are emptied and then removed. They include every sublayer
                    // re-created below, so each bake starts without the geometry of the previous
                    // solve.
                    if (rhinoLayer.Name == "D_GEOMETRY_IN" || rhinoLayer.Name == "D_GEOMETRY_OUT" || rhinoLayer.Name == "D_GEOMETRY_HATCH" ||
                    rhinoLayer.Name == "F_GEOMETRY_INTERNAL" || rhinoLayer.Name == "F_GEOMETRY_EXTERNAL" || rhinoLayer.Name == "F_GEOMETRY_PLAINLINE" || rhinoLayer.Name == "F_GEOMETRY_ARROWHEAD" ||
                    rhinoLayer.Name == "B_GEOMETRY_COMPRESSION" || rhinoLayer.Name == "B_GEOMETRY_TENSION" ||
                    rhinoLayer.Name == "N_GEOMETRY" || rhinoLayer.Name == "M_VIZ_GRID" || rhinoLayer.Name == "M_VIZ_AXES" || rhinoLayer.Name == "M_VIZ_RESULT" || rhinoLayer.Name == "M_VIZ_LEGEND")
                    {
                        // Objects are deleted before their layer, so the layer is empty when it is
                        // removed.
                        var objs = RhinoDoc.ActiveDoc.Objects.FindByLayer(rhinoLayer);
                        foreach (RhinoObject obj in objs)
                        {
                            RhinoDoc.ActiveDoc.Objects.Delete(obj, true, true);
                        }
                        RhinoDoc.ActiveDoc.Layers.Delete(rhinoLayer);
                    }
                }

                // Set structural form layers
                string[] uniqueStructureLayers = new string[] { "01_FORCES", "02_BARS", "03_NODES" };
                foreach (string structureLayer in uniqueStructureLayers)
                {

                    RhinoDoc.ActiveDoc.Layers.Add(structureLayer, Color.FromArgb(0, 0, 0));
                }

                // Maps each sublayer to its colour and parent. External forces are dark green,
                // compression bars blue, tension bars red, and internal forces, plain force lines,
                // arrowheads and nodes black.
                Dictionary<string, Tuple<int[], string>> structureLayers = new Dictionary<string, Tuple<int[], string>>();
                structureLayers.Add("F_GEOMETRY_EXTERNAL", new Tuple<int[], string>(new int[3] { 0, 127, 0 }, "01_FORCES"));
                structureLayers.Add("F_GEOMETRY_INTERNAL", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "01_FORCES"));
                structureLayers.Add("F_GEOMETRY_PLAINLINE", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "01_FORCES"));
                structureLayers.Add("F_GEOMETRY_ARROWHEAD", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "01_FORCES"));
                structureLayers.Add("B_GEOMETRY_COMPRESSION", new Tuple<int[], string>(new int[3] { 0, 0, 255 }, "02_BARS"));
                structureLayers.Add("B_GEOMETRY_TENSION", new Tuple<int[], string>(new int[3] { 255, 0, 0 }, "02_BARS"));
                structureLayers.Add("N_GEOMETRY", new Tuple<int[], string>(new int[3] { 0, 0, 0 }, "03_NODES"));

                foreach (KeyValuePair<string, Tuple<int[], string>> structForm in structureLayers)
                {
                    RhinoDoc.ActiveDoc.Layers.Add(structForm.Key, Color.FromArgb(structForm.Value.Item1[0], structForm.Value.Item1[1], structForm.Value.Item1[2]));
                    // Looks up both layers by name after adding them, so the parent layers created
                    // above must already exist under exactly these names.
                    RhinoDoc.ActiveDoc.Layers.FindName(structForm.Key).ParentLayerId = RhinoDoc.ActiveDoc.Layers.FindName(structForm.Value.Item2).Id;
                }

                // Setup attributes
                Rhino.DocObjects.ObjectAttributes attrsF_exter = new Rhino.DocObjects.ObjectAttributes();
                Rhino.DocObjects.ObjectAttributes attrsF_inter = new Rhino.DocObjects.ObjectAttributes();
                Rhino.DocObjects.ObjectAttributes attrsF_plnLine = new Rhino.DocObjects.ObjectAttributes();
                Rhino.DocObjects.ObjectAttributes attrsF_ah = new Rhino.DocObjects.ObjectAttributes();
                Rhino.DocObjects.ObjectAttributes attrsB_comp = new Rhino.DocObjects.ObjectAttributes();
                Rhino.DocObjects.ObjectAttributes attrsB_tens = new Rhino.DocObjects.ObjectAttributes();
                Rhino.DocObjects.ObjectAttributes attrsBN = new Rhino.DocObjects.ObjectAttributes();

                // Layer indices are looked up after the layers were added, so every object added
                // below lands on the matching sublayer.
                attrsF_exter.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("F_GEOMETRY_EXTERNAL").Index;
                attrsF_inter.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("F_GEOMETRY_INTERNAL").Index;
                attrsF_plnLine.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("F_GEOMETRY_PLAINLINE").Index;
                attrsF_ah.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("F_GEOMETRY_ARROWHEAD").Index;
                attrsB_comp.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("B_GEOMETRY_COMPRESSION").Index;
                attrsB_tens.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("B_GEOMETRY_TENSION").Index;
                attrsBN.LayerIndex = RhinoDoc.ActiveDoc.Layers.FindName("N_GEOMETRY").Index;

                // The active view's camera direction orients everything drawn. Node circles lie in
                // planes facing the camera, and arrowhead barbs are rotated about that direction
                // so they open in the view plane.
                var view = RhinoDoc.ActiveDoc.Views.ActiveView;
                view.Redraw();

                RhinoViewport viewPort = view.ActiveViewport;
                Vector3d currentCameraDirection = viewPort.CameraDirection;

                //handle exertal forces
                int indexForce = 0;
                // Draws the stepped model's external forces, meaning those whose Id is not in
                // Temp, in every case. The whole-step and part-step branches below only add
                // internal forces, nodes and bars.
                foreach (var force in modelStepd.Forces)
                {
                    if (!modelStepd.Temp.Contains(force.Id))
                    {
                        Point3d startingPoint;
                        Point3d endPoint;

                        // A pulling force starts at the node circle's edge and points away from
                        // the node. With anchor (0,0,0), direction (1,0,0), magnitude 2, scale 1
                        // and radius 0.25, it runs from (0.25,0,0) to (2.25,0,0). A pushing force
                        // is mirrored, running from (-2.25,0,0) to (-0.25,0,0), so its tip stops
                        // at the circle.
                        if (!force.IsPushing)
                        {
                            startingPoint = force.Anchor.Coord + force.Direction * nodeDisplayRadius;
                            endPoint = force.Anchor.Coord + (force.Direction) * (force.Magnitude*forceDisplayScale+nodeDisplayRadius);
                        }
                        else
                        {
                            startingPoint = force.Anchor.Coord - (force.Direction) * (force.Magnitude * forceDisplayScale + nodeDisplayRadius);
                            endPoint = force.Anchor.Coord - force.Direction * nodeDisplayRadius;
                        }

                        // indexForce rises once for the line and once for the arrowhead. Lines
                        // therefore get even numbers and heads odd ones: Force_0, ArrowHead_1,
                        // Force_2, ArrowHead_3.
                        attrsF_exter.Name = "Force_" + indexForce;//need to set name in this way to avoid naming issues
                        RhinoDoc.ActiveDoc.Objects.AddLine(startingPoint, endPoint, attrsF_exter);
                        indexForce++;

                        // The arrowhead tip sits at the line's end point, which is the far end for
                        // a pulling force and the node side for a pushing one.
                        Point3d v_0 = endPoint;
                        Point3d v_1;
                        Point3d v_2;

                        //    draw arrowheaNd's tip
                        //    shiFT THE NoDE BY SOME VALUE
                        Vector3d rotatedDir_pos = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                        // Rotating the direction by 30 degrees each way about the camera direction
                        // and adding the original gives two barb vectors. If Direction has unit
                        // length, each sum points 15 degrees off the shaft with length about 1.93.
                        // The barbs are then subtracted from the tip, so they trail behind it.
                        rotatedDir_pos.Rotate(30.0 * Math.PI / 180.0, currentCameraDirection);
                        Vector3d offsetDir_pos = rotatedDir_pos + force.Direction;

                        v_1 = new Point3d(v_0.X - offsetDir_pos.X * ArrowheadSize, v_0.Y - offsetDir_pos.Y * ArrowheadSize, v_0.Z - offsetDir_pos.Z * ArrowheadSize);

                        Vector3d rotatedDir_neg = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                        rotatedDir_neg.Rotate(-30.0 * Math.PI / 180.0, currentCameraDirection);
                        Vector3d offsetDir_neg = rotatedDir_neg + force.Direction;

                        v_2 = new Point3d(v_0.X - offsetDir_neg.X * ArrowheadSize, v_0.Y - offsetDir_neg.Y * ArrowheadSize, v_0.Z - offsetDir_neg.Z * ArrowheadSize);

                        attrsF_ah.Name = "ArrowHead_" + indexForce;
                        // The polyline repeats its first point, so each arrowhead is a closed
                        // triangle: tip, one barb end, the other barb end.
                        RhinoDoc.ActiveDoc.Objects.AddPolyline(new Point3d[] { v_0, v_1, v_2, v_0 }, attrsF_ah);
                        indexForce++;
                    }
                }

                //Handle other geometries
                //draw nodes, bars, etc.
                if (integerStep == 0 || (integerStep == 1 && fd == 0.0))
                {
                    //handle nodes
                    int indexN = 0;
                    for (int j = 0; j < savedModel.NodesInFormDiagram.Length; j++)
                    {
                        var node = savedModel.NodesInFormDiagram[j];

                        attrsBN.Name = "NodeCircle_" + indexN;
                        // Each node becomes a circle of the nodal radius in a plane through the
                        // node facing the camera.
                        RhinoDoc.ActiveDoc.Objects.AddCircle(new Circle(new Plane(node.Coord, currentCameraDirection), nodeDisplayRadius), attrsBN);
                        indexN++;
                    }

                    //handle forces
                    int indexForce_int = 0;
                    // Internal forces, those whose Id is in Temp, are drawn from the snapshot in
                    // black. Their numbering is separate from the external forces, which also
                    // start at Force_0.
                    foreach (var force in savedModel.Forces)
                    {
                        if (savedModel.Temp.Contains(force.Id))
                        {
                            Point3d startingPoint;
                            Point3d endPoint;

                            if (!force.IsPushing)
                            {
                                startingPoint = force.Anchor.Coord + force.Direction * nodeDisplayRadius;
                                endPoint = force.Anchor.Coord + (force.Direction) * (force.Magnitude * forceDisplayScale + nodeDisplayRadius);
                            }
                            else
                            {
                                startingPoint = force.Anchor.Coord - (force.Direction) * (force.Magnitude * forceDisplayScale + nodeDisplayRadius);
                                endPoint = force.Anchor.Coord - force.Direction * nodeDisplayRadius;
                            }

                            attrsF_inter.Name = "Force_" + indexForce_int;//need to set name in this way to avoid naming issues
                            RhinoDoc.ActiveDoc.Objects.AddLine(startingPoint, endPoint, attrsF_inter);
                            indexForce_int++;

                            Point3d v_0 = endPoint;
                            Point3d v_1;
                            Point3d v_2;

                            //    draw arrowheaNd's tip
                            //    shiFT THE NoDE BY SOME VALUE
                            Vector3d rotatedDir_pos = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                            rotatedDir_pos.Rotate(30.0 * Math.PI / 180.0, currentCameraDirection);
                            Vector3d offsetDir_pos = rotatedDir_pos + force.Direction;

                            v_1 = new Point3d(v_0.X - offsetDir_pos.X * ArrowheadSize, v_0.Y - offsetDir_pos.Y * ArrowheadSize, v_0.Z - offsetDir_pos.Z * ArrowheadSize);

                            Vector3d rotatedDir_neg = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                            rotatedDir_neg.Rotate(-30.0 * Math.PI / 180.0, currentCameraDirection);
                            Vector3d offsetDir_neg = rotatedDir_neg + force.Direction;

                            v_2 = new Point3d(v_0.X - offsetDir_neg.X * ArrowheadSize, v_0.Y - offsetDir_neg.Y * ArrowheadSize, v_0.Z - offsetDir_neg.Z * ArrowheadSize);

                            attrsF_ah.Name = "ArrowHead_" + indexForce_int;
                            RhinoDoc.ActiveDoc.Objects.AddPolyline(new Point3d[] { v_0, v_1, v_2, v_0 }, attrsF_ah);
                            indexForce_int++;
                        }
                    }
                }
                else if (integerStep > 0)
                {
                    // An exact whole step such as step 5.0 draws the snapshot complete with all of
                    // its bars. The exact equality test means any nonzero fraction takes the
                    // part-grown branch instead.
                    if (fd == 0.0)
                    {
                        //handle nodes
                        int indexN = 0;
                        for (int j = 0; j < savedModel.NodesInFormDiagram.Length; j++)
                        {
                            var node = savedModel.NodesInFormDiagram[j];

                            attrsBN.Name = "NodeCircle_" + indexN;
                            RhinoDoc.ActiveDoc.Objects.AddCircle(new Circle(new Plane(node.Coord, currentCameraDirection), nodeDisplayRadius), attrsBN);
                            indexN++;
                        }

                        //handle forces
                        int indexForce_int = 0;
                        foreach (var force in savedModel.Forces)
                        {
                            if (savedModel.Temp.Contains(force.Id))
                            {
                                Point3d startingPoint;
                                Point3d endPoint;
                                // Kept so the arrowhead is drawn at the line's end point, the same
                                // tip as for the external forces.
                                Point3d forceStartingPt;

                                if (!force.IsPushing)
                                {
                                    startingPoint = force.Anchor.Coord + force.Direction * nodeDisplayRadius;
                                    endPoint = force.Anchor.Coord + (force.Direction) * (force.Magnitude * forceDisplayScale + nodeDisplayRadius);
                                    forceStartingPt = endPoint;
                                }
                                else
                                {
                                    startingPoint = force.Anchor.Coord - (force.Direction) * (force.Magnitude * forceDisplayScale + nodeDisplayRadius);
                                    endPoint = force.Anchor.Coord - force.Direction * nodeDisplayRadius;
                                    forceStartingPt = endPoint;
                                }

                                attrsF_inter.Name = "Force_" + indexForce_int;//need to set name in this way to avoid naming issues
                                RhinoDoc.ActiveDoc.Objects.AddLine(startingPoint, endPoint, attrsF_inter);
                                indexForce_int++;

                                Point3d v_0 = forceStartingPt;
                                Point3d v_1;
                                Point3d v_2;

                                //    draw arrowheaNd's tip
                                //    shiFT THE NoDE BY SOME VALUE
                                Vector3d rotatedDir_pos = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                                rotatedDir_pos.Rotate(30.0 * Math.PI / 180.0, currentCameraDirection);
                                Vector3d offsetDir_pos = rotatedDir_pos + force.Direction;

                                v_1 = new Point3d(v_0.X - offsetDir_pos.X * ArrowheadSize, v_0.Y - offsetDir_pos.Y * ArrowheadSize, v_0.Z - offsetDir_pos.Z * ArrowheadSize);

                                Vector3d rotatedDir_neg = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                                rotatedDir_neg.Rotate(-30.0 * Math.PI / 180.0, currentCameraDirection);
                                Vector3d offsetDir_neg = rotatedDir_neg + force.Direction;

                                v_2 = new Point3d(v_0.X - offsetDir_neg.X * ArrowheadSize, v_0.Y - offsetDir_neg.Y * ArrowheadSize, v_0.Z - offsetDir_neg.Z * ArrowheadSize);

                                attrsF_ah.Name = "ArrowHead_" + indexForce_int;
                                RhinoDoc.ActiveDoc.Objects.AddPolyline(new Point3d[] { v_0, v_1, v_2, v_0 }, attrsF_ah);
                                indexForce_int++;
                            }
                        }

                        //handle bars
                        int indexB = 0;
                        // Each bar spans node to node at full length, coloured by its compression
                        // flag. A single counter numbers both kinds, so compression and tension
                        // names share one sequence.
                        foreach (var bar in savedModel.Bars)
                        {
                            if (bar.isInCompression)
                            {
                                attrsB_comp.Name = "CompressionBar_" + indexB;
                                RhinoDoc.ActiveDoc.Objects.AddLine(bar.Form_a.Coord, bar.Form_b.Coord, attrsB_comp);
                            }
                            else
                            {
                                attrsB_tens.Name = "TensionBar_" + indexB;
                                RhinoDoc.ActiveDoc.Objects.AddLine(bar.Form_a.Coord, bar.Form_b.Coord, attrsB_tens);
                            }
                            indexB++;
                        }
                    }
                    else
                    {
                        //handle nodes
                        int indexN = 0;
                        // Part-step case: the stepped model is drawn with its last node treated as
                        // the node being added in this step. The loop stops one short, so only the
                        // other nodes get circles here.
                        for (int j = 0; j < modelStepd.NodesInFormDiagram.Length - 1; j++)
                        {
                            var node = modelStepd.NodesInFormDiagram[j];

                            attrsBN.Name = "NodeCircle_" + indexN;
                            RhinoDoc.ActiveDoc.Objects.AddCircle(new Circle(new Plane(node.Coord, currentCameraDirection), nodeDisplayRadius), attrsBN);
                            indexN++;
                        }

                        // This circle lies parallel to the world XY plane, not the camera plane.
                        // It is used to trim bars and is drawn only once the step is nearly
                        // finished.
                        var intermediateNode = modelStepd.NodesInFormDiagram[modelStepd.NodesInFormDiagram.Length - 1].Coord;
                        Circle intermedCircle = new Circle(intermediateNode, nodeDisplayRadius);
                        
                        // Holds the far end coordinates of every bar that passes through the new
                        // node. Internal forces anchored at those points are drawn later on the
                        // plain-line layer.
                        HashSet<Point3d> barIds_hash = new HashSet<Point3d>();
                        int indexB_c = 0;
                        int indexB_t = 0;

                        int indexForce_int = 0;

                        // Each bar either touches the new node and is drawn growing toward it, or
                        // it does not and is drawn complete but trimmed at both ends.
                        foreach (var bar in modelStepd.Bars)
                        {
                            var segBar = new LineCurve(bar.Form_a.Coord, bar.Form_b.Coord);

                            if (Core.CompGeometry.IsPtOnSegment(intermediateNode, segBar))
                            {
                                // The distance test keeps the new node itself out of the set, so
                                // only the opposite ends are recorded.
                                if(intermediateNode.DistanceTo(bar.Form_a.Coord)> Tolerance) barIds_hash.Add(bar.Form_a.Coord);
                                if (intermediateNode.DistanceTo(bar.Form_b.Coord) > Tolerance) barIds_hash.Add(bar.Form_b.Coord);

                                // This finds where the bar meets the circle drawn around the
                                // intermediate node, so a grown bar stops at the node's outline.
                                // Only the first intersection is used; without one the bar runs
                                // to the node.
                                var newCrSeg = Intersection.CurveCurve(intermedCircle.ToNurbsCurve(), segBar, Tolerance, Tolerance);
                                var crPt = newCrSeg.Count > 0 ? newCrSeg[0].PointA : intermediateNode;

                                Point3d paddedBarStartingPt = new Point3d();

                                //accomodate forces anchored at end points of bars
                                if (bar.Form_a.Coord.DistanceTo(intermediateNode) > Tolerance)
                                {
                                    CurveIntersections circleCrv_forceOffset = Intersection.CurveCurve(new Circle(bar.Form_a.Coord, nodeDisplayRadius).ToNurbsCurve(), segBar, Tolerance, Tolerance);
                                    paddedBarStartingPt = circleCrv_forceOffset.Count > 0 ? circleCrv_forceOffset[0].PointA : bar.Form_a.Coord;
                                }
                                else if (bar.Form_b.Coord.DistanceTo(intermediateNode) > Tolerance)
                                {
                                    CurveIntersections circleCrv_forceOffset = Intersection.CurveCurve(new Circle(bar.Form_b.Coord, nodeDisplayRadius).ToNurbsCurve(), segBar, Tolerance, Tolerance);
                                    paddedBarStartingPt = circleCrv_forceOffset.Count > 0 ? circleCrv_forceOffset[0].PointA : bar.Form_b.Coord;
                                }

                                // The segment from the far node's outline to the new node's
                                // outline is the full length the bar will have when grown.
                                var croppedSegment = new LineCurve(paddedBarStartingPt, crPt);

                                Point3d growingEnd;

                                // The bar grows from the far end over the first 95% of the
                                // fraction and is complete from then on. For example, fd = 0.475
                                // gives 0.475 / 0.95 = 0.5, which puts the growing end halfway
                                // along the trimmed segment.
                                if (fd <= 0.95)
                                {
                                    growingEnd = croppedSegment.PointAtNormalizedLength(fd / 0.95);
                                }
                                else
                                {
                                    growingEnd = crPt;
                                }

                                if (bar.isInCompression)
                                {
                                    attrsB_comp.Name = "CompressionBar_" + indexB_c;
                                    RhinoDoc.ActiveDoc.Objects.AddLine(paddedBarStartingPt, growingEnd, attrsB_comp);
                                    indexB_c++;

                                    // While the bar is still growing, a force arrow of length
                                    // ForceMagnitude times the scale rides on its growing end.
                                    // With magnitude 3 and scale 1, it is 3 units long.
                                    if (fd < 0.95)
                                    {
                                        // The direction runs from the new node toward the point
                                        // one radius along the bar from Form_a, unitised. It sets
                                        // the axis of the riding arrow.
                                        Point3d distPt = segBar.PointAtLength(nodeDisplayRadius);

                                        Vector3d directionDistPt = distPt - intermediateNode;
                                        Point3d compTipPt;
                                        directionDistPt.Unitize();

                                        attrsF_plnLine.Name = "Force_" + indexForce_int;//need to set name in this way to avoid naming issues
                                        // For compression the line ends at the growing end and the
                                        // arrowhead sits there, so the arrow points into the tip
                                        // of the bar.
                                        RhinoDoc.ActiveDoc.Objects.AddLine(new Point3d(growingEnd.X - directionDistPt.X * bar.ForceMagnitude*forceDisplayScale, growingEnd.Y - directionDistPt.Y * bar.ForceMagnitude * forceDisplayScale, growingEnd.Z - directionDistPt.Z * bar.ForceMagnitude * forceDisplayScale), growingEnd, 
                                            attrsF_plnLine);
                                        indexForce_int++;

                                        compTipPt = growingEnd;

                                        //    draw arrowhead's tip
                                        //    shift the node by some value
                                        Vector3d rotatedDir_pos = new Vector3d(directionDistPt.X, directionDistPt.Y, directionDistPt.Z);
                                        rotatedDir_pos.Rotate(30.0 * Math.PI / 180.0, currentCameraDirection);
                                        Vector3d offsetDir_pos = rotatedDir_pos + directionDistPt;

                                        Point3d v_1 = new Point3d(compTipPt.X - offsetDir_pos.X * ArrowheadSize, compTipPt.Y - offsetDir_pos.Y * ArrowheadSize, compTipPt.Z - offsetDir_pos.Z * ArrowheadSize);

                                        Vector3d rotatedDir_neg = new Vector3d(directionDistPt.X, directionDistPt.Y, directionDistPt.Z);
                                        rotatedDir_neg.Rotate(-30.0 * Math.PI / 180.0, currentCameraDirection);
                                        Vector3d offsetDir_neg = rotatedDir_neg + directionDistPt;

                                        Point3d v_2 = new Point3d(compTipPt.X - offsetDir_neg.X * ArrowheadSize, compTipPt.Y - offsetDir_neg.Y * ArrowheadSize, compTipPt.Z - offsetDir_neg.Z * ArrowheadSize);

                                        attrsF_ah.Name = "ArrowHead_" + indexForce_int;
                                        RhinoDoc.ActiveDoc.Objects.AddPolyline(new Point3d[] { compTipPt, v_1, v_2, compTipPt }, attrsF_ah);
                                        indexForce_int++;
                                    }
                                }
                                else
                                {
                                    attrsB_tens.Name = "TensionBar_" + indexB_t;
                                    RhinoDoc.ActiveDoc.Objects.AddLine(paddedBarStartingPt, growingEnd, attrsB_tens);
                                    indexB_t++;

                                    if (fd < 0.95)
                                    {
                                        Point3d distPt = segBar.PointAtLength(nodeDisplayRadius);

                                        // Tension uses the opposite direction. The line starts at
                                        // the growing end and the arrowhead sits at its far end,
                                        // so the arrow points away from the tip.
                                        Vector3d directionDistPt = intermediateNode - distPt;
                                        Point3d tenTipPt;
                                        directionDistPt.Unitize();

                                        attrsF_plnLine.Name = "Force_" + indexForce_int;//need to set name in this way to avoid naming issues
                                        RhinoDoc.ActiveDoc.Objects.AddLine(growingEnd, new Point3d(growingEnd.X + directionDistPt.X * bar.ForceMagnitude * forceDisplayScale, growingEnd.Y + directionDistPt.Y * bar.ForceMagnitude * forceDisplayScale, growingEnd.Z + directionDistPt.Z * bar.ForceMagnitude * forceDisplayScale), attrsF_plnLine);
                                        indexForce_int++;

                                        // The tip is the line's far point, matching the end used
                                        // in the line above.
                                        tenTipPt = growingEnd + directionDistPt * bar.ForceMagnitude * forceDisplayScale;

                                        //    draw arrowhead's tip
                                        //    shift the node by some value
                                        Vector3d rotatedDir_pos = new Vector3d(directionDistPt.X, directionDistPt.Y, directionDistPt.Z);
                                        rotatedDir_pos.Rotate(30.0 * Math.PI / 180.0, currentCameraDirection);
                                        Vector3d offsetDir_pos = rotatedDir_pos + directionDistPt;

                                        Point3d v_1 = new Point3d(tenTipPt.X - offsetDir_pos.X * ArrowheadSize, tenTipPt.Y - offsetDir_pos.Y * ArrowheadSize, tenTipPt.Z - offsetDir_pos.Z * ArrowheadSize);

                                        Vector3d rotatedDir_neg = new Vector3d(directionDistPt.X, directionDistPt.Y, directionDistPt.Z);
                                        rotatedDir_neg.Rotate(-30.0 * Math.PI / 180.0, currentCameraDirection);
                                        Vector3d offsetDir_neg = rotatedDir_neg + directionDistPt;

                                        Point3d v_2 = new Point3d(tenTipPt.X - offsetDir_neg.X * ArrowheadSize, tenTipPt.Y - offsetDir_neg.Y * ArrowheadSize, tenTipPt.Z - offsetDir_neg.Z * ArrowheadSize);

                                        attrsF_ah.Name = "ArrowHead_" + indexForce_int;
                                        RhinoDoc.ActiveDoc.Objects.AddPolyline(new Point3d[] { tenTipPt, v_1, v_2, tenTipPt }, attrsF_ah);
                                        indexForce_int++;
                                    }
                                }
                            }
                            else
                            {
                                // Bars not touching the new node are trimmed by the radius at both
                                // ends. A bar of length 5 with radius 0.25 is drawn from 0.25 to
                                // 4.75 along its length, so it meets the node circles rather than
                                // the centres.
                                Point3d lineStart = segBar.PointAtLength(nodeDisplayRadius);
                                Point3d lineEnd = segBar.PointAtLength(bar.Length - nodeDisplayRadius);

                                if (bar.isInCompression)
                                {
                                    attrsB_comp.Name = "CompressionBar_" + indexB_c;
                                    RhinoDoc.ActiveDoc.Objects.AddLine(lineStart, lineEnd, attrsB_comp);
                                    indexB_c++;
                                }
                                else
                                {
                                    attrsB_tens.Name = "TensionBar_" + indexB_t;
                                    RhinoDoc.ActiveDoc.Objects.AddLine(lineStart, lineEnd, attrsB_tens);
                                    indexB_t++;
                                }
                            }
                        }

                        //handle forces
                        foreach (var force in modelStepd.Forces)
                        {
                            // Matches on coordinates, so a force counts when its anchor point
                            // equals a recorded far end exactly.
                            if (modelStepd.Temp.Contains(force.Id) && barIds_hash.Contains(force.Anchor.Coord))
                            {
                                Point3d startingPoint;
                                Point3d endPoint;
                                Point3d forceStartingPt=new Point3d();
                                if (!force.IsPushing)
                                {
                                    startingPoint = force.Anchor.Coord + force.Direction * nodeDisplayRadius;
                                    endPoint = force.Anchor.Coord + (force.Direction) * (force.Magnitude * forceDisplayScale + nodeDisplayRadius);
                                }
                                else
                                {
                                    startingPoint = force.Anchor.Coord - (force.Direction) * (force.Magnitude * forceDisplayScale + nodeDisplayRadius);
                                    endPoint = force.Anchor.Coord - force.Direction * nodeDisplayRadius;
                                }

                                attrsF_plnLine.Name = "Force_" + indexForce_int;//need to set name in this way to avoid naming issues
                                RhinoDoc.ActiveDoc.Objects.AddLine(startingPoint, endPoint, attrsF_plnLine);
                                indexForce_int++;

                                forceStartingPt = endPoint;

                                Point3d v_0 = forceStartingPt;
                                Point3d v_1;
                                Point3d v_2;

                                //    draw arrowheaNd's tip
                                //    shiFT THE NoDE BY SOME VALUE
                                Vector3d rotatedDir_pos = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                                rotatedDir_pos.Rotate(30.0 * Math.PI / 180.0, currentCameraDirection);
                                Vector3d offsetDir_pos = rotatedDir_pos + force.Direction;

                                v_1 = new Point3d(v_0.X - offsetDir_pos.X * ArrowheadSize, v_0.Y - offsetDir_pos.Y * ArrowheadSize, v_0.Z - offsetDir_pos.Z * ArrowheadSize);

                                Vector3d rotatedDir_neg = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                                rotatedDir_neg.Rotate(-30.0 * Math.PI / 180.0, currentCameraDirection);
                                Vector3d offsetDir_neg = rotatedDir_neg + force.Direction;

                                v_2 = new Point3d(v_0.X - offsetDir_neg.X * ArrowheadSize, v_0.Y - offsetDir_neg.Y * ArrowheadSize, v_0.Z - offsetDir_neg.Z * ArrowheadSize);

                                attrsF_ah.Name = "ArrowHead_" + indexForce_int;
                                RhinoDoc.ActiveDoc.Objects.AddPolyline(new Point3d[] { v_0, v_1, v_2, v_0 }, attrsF_ah);
                                indexForce_int++;
                            }
                            else if (modelStepd.Temp.Contains(force.Id))
                            {
                                // A force away from the new node belongs to an existing node and
                                // is drawn in full, as in the whole-step case.
                                if (force.Anchor.Coord.DistanceTo(intermediateNode) > Tolerance)
                                {
                                    Point3d startingPoint;
                                    Point3d endPoint;
                                    Point3d forceStartingPt;

                                    if (!force.IsPushing)
                                    {
                                        startingPoint = force.Anchor.Coord + force.Direction * nodeDisplayRadius;
                                        endPoint = force.Anchor.Coord + (force.Direction) * (force.Magnitude * forceDisplayScale + nodeDisplayRadius);
                                        forceStartingPt = endPoint;
                                    }
                                    else
                                    {
                                        startingPoint = force.Anchor.Coord - (force.Direction) * (force.Magnitude * forceDisplayScale + nodeDisplayRadius);
                                        endPoint = force.Anchor.Coord - force.Direction * nodeDisplayRadius;
                                        forceStartingPt = endPoint;
                                    }

                                    attrsF_inter.Name = "Force_" + indexForce_int;//need to set name in this way to avoid naming issues
                                    RhinoDoc.ActiveDoc.Objects.AddLine(startingPoint, endPoint, attrsF_inter);
                                    indexForce_int++;

                                    Point3d v_0 = forceStartingPt;
                                    Point3d v_1;
                                    Point3d v_2;

                                    //    draw arrowheaNd's tip
                                    //    shiFT THE NoDE BY SOME VALUE
                                    Vector3d rotatedDir_pos = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                                    rotatedDir_pos.Rotate(30.0 * Math.PI / 180.0, currentCameraDirection);
                                    Vector3d offsetDir_pos = rotatedDir_pos + force.Direction;

                                    v_1 = new Point3d(v_0.X - offsetDir_pos.X * ArrowheadSize, v_0.Y - offsetDir_pos.Y * ArrowheadSize, v_0.Z - offsetDir_pos.Z * ArrowheadSize);

                                    Vector3d rotatedDir_neg = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                                    rotatedDir_neg.Rotate(-30.0 * Math.PI / 180.0, currentCameraDirection);
                                    Vector3d offsetDir_neg = rotatedDir_neg + force.Direction;

                                    v_2 = new Point3d(v_0.X - offsetDir_neg.X * ArrowheadSize, v_0.Y - offsetDir_neg.Y * ArrowheadSize, v_0.Z - offsetDir_neg.Z * ArrowheadSize);

                                    attrsF_ah.Name = "ArrowHead_" + indexForce_int;
                                    RhinoDoc.ActiveDoc.Objects.AddPolyline(new Point3d[] { v_0, v_1, v_2, v_0 }, attrsF_ah);
                                    indexForce_int++;
                                }
                                else
                                {
                                    // A force at the new node waits until the bar growth is
                                    // complete at 0.95. The new node's circle is then drawn
                                    // alongside it, so the node and its load appear together.
                                    if (fd >= 0.95)
                                    {
                                        Point3d startingPoint;
                                        Point3d endPoint;
                                        Point3d forceStartingPt;

                                        if (!force.IsPushing)
                                        {
                                            startingPoint = force.Anchor.Coord + force.Direction * nodeDisplayRadius;
                                            endPoint = force.Anchor.Coord + (force.Direction) * (force.Magnitude * forceDisplayScale + nodeDisplayRadius);
                                            forceStartingPt = endPoint;
                                        }
                                        else
                                        {
                                            startingPoint = force.Anchor.Coord - (force.Direction) * (force.Magnitude * forceDisplayScale + nodeDisplayRadius);
                                            endPoint = force.Anchor.Coord - force.Direction * nodeDisplayRadius;
                                            forceStartingPt = endPoint;
                                        }

                                        attrsF_inter.Name = "Force_" + indexForce_int;//need to set name in this way to avoid naming issues
                                        RhinoDoc.ActiveDoc.Objects.AddLine(startingPoint, endPoint, attrsF_inter);
                                        indexForce_int++;

                                        Point3d v_0 = forceStartingPt;
                                        Point3d v_1;
                                        Point3d v_2;

                                        //    draw arrowheaNd's tip
                                        //    shiFT THE NoDE BY SOME VALUE
                                        Vector3d rotatedDir_pos = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                                        rotatedDir_pos.Rotate(30.0 * Math.PI / 180.0, currentCameraDirection);
                                        Vector3d offsetDir_pos = rotatedDir_pos + force.Direction;

                                        v_1 = new Point3d(v_0.X - offsetDir_pos.X * ArrowheadSize, v_0.Y - offsetDir_pos.Y * ArrowheadSize, v_0.Z - offsetDir_pos.Z * ArrowheadSize);

                                        Vector3d rotatedDir_neg = new Vector3d(force.Direction.X, force.Direction.Y, force.Direction.Z);
                                        rotatedDir_neg.Rotate(-30.0 * Math.PI / 180.0, currentCameraDirection);
                                        Vector3d offsetDir_neg = rotatedDir_neg + force.Direction;

                                        v_2 = new Point3d(v_0.X - offsetDir_neg.X * ArrowheadSize, v_0.Y - offsetDir_neg.Y * ArrowheadSize, v_0.Z - offsetDir_neg.Z * ArrowheadSize);

                                        attrsF_ah.Name = "ArrowHead_" + indexForce_int;
                                        RhinoDoc.ActiveDoc.Objects.AddPolyline(new Point3d[] { v_0, v_1, v_2, v_0 }, attrsF_ah);
                                        indexForce_int++;

                                        // indexN continues the node numbering from the loop above.
                                        // The circle is added once for each internal force
                                        // anchored at the new node.
                                        attrsBN.Name = "NodeCircle_" + indexN;
                                        RhinoDoc.ActiveDoc.Objects.AddCircle(intermedCircle, attrsBN);
                                    }
                                    else
                                    {
                                        // Before 0.95, a force at the new node is skipped, and so
                                        // is the node circle drawn with it.
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }

                //add all objects to selection
                List<RhinoObject> rObjects = new List<RhinoObject>();

                // Export works only inside the bake branch, after the drawing, so the file
                // contains the geometry just drawn.
                if (export)
                {
                    // Collects the objects of every layer in the document, not only the sublayers
                    // drawn above, and selects them, since the scripted export writes the selected
                    // objects.
                    foreach (var layer in RhinoDoc.ActiveDoc.Layers)
                    {
                        rObjects.AddRange(RhinoDoc.ActiveDoc.Objects.FindByLayer(layer));
                    }

                    for (int o = 0; o < rObjects.Count; o++)
                    {
                        rObjects[o].Select(true);
                    }

                    // The fraction is printed in invariant culture and split at the point. For
                    // integerStep 3 and fd 0.5, the suffix becomes "_03_0,5t" and the file becomes
                    // "<folder>\<name>_03_0,5t.ai". Steps 0 to 8 get a leading zero.
                    string[] stepString = fd.ToString(System.Globalization.CultureInfo.InvariantCulture).Split(new char[] { '.' });
                    string paddedStepName = "_";
                    if (integerStep < 9) paddedStepName += "0";
                    paddedStepName += integerStep + "_" + stepString[0] + "," + (stepString.Length > 1 ? stepString[1] : "0") + "t";
                    // The folder and name are joined with a backslash. The .ai extension selects
                    // the Illustrator format in the export command.
                    string pathString = filePath + "\\" + fileName + paddedStepName + ".ai";
                    // Runs the dash form of Export, which takes its answers from the script,
                    // followed by the quoted path and an Enter to accept the options. The false
                    // argument turns off echo of the script to the command line.
                    RhinoApp.RunScript("-_Export" + "\n" + "\"" + pathString + "\"" + "\n" + " _Enter", false);
                }
            }
        }

        /// <summary>
        /// Hidden keeps the component off the ribbon panels.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// The fixed GUID is how saved Grasshopper definitions find this component again. Changing
        /// it would break files that already use it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("481f2a7b-68da-4990-a049-2c01404971ca"); }
        }
    }
}
