/*
 * Turns a model into display geometry for Grasshopper: exterior and interior force curves, bars
 * split into compression and tension, and nodes as points or camera-facing circles. When the
 * component is placed on the canvas, it wires default number sliders into the nodal-radius and
 * forces-scale inputs if they are unconnected. SolveInstance reads the model and the optional
 * inputs, then asks the model for force and bar geometry. When a valid mirror plane is given, it
 * appends a reflected copy of every item to each output list before writing the five outputs.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Libra.Core;
using Libra.Properties;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;

namespace Libra.GH_Integration
{
    public class ModelGeometry : BaseComponent
    {
        public ModelGeometry() : base("Model Geometry", "ModelGeometry", "Extract the model geometry", ComponentCategory.Model,
            Resources.icon_model_geometry)
        {
        }

        public override void AddedToDocument(GH_Document document)
        {
            // A slider is created only when this input has no wire, so an input that is already
            // wired keeps its source and gets no extra slider.
            if(Params.Input[2].SourceCount == 0)
            {
                // Layout is refreshed first so that the input grip's pivot, which is read below to
                // place the slider, matches the component's current position.
                Attributes.ExpireLayout(); Attributes.PerformLayout();
                var slider = new GH_NumberSlider();
                slider.CreateAttributes();
                document.AddObject(slider, false);

                // The slider runs from 0 to 3 with two decimals and starts at 0.25. Its pivot is
                // set 275 units left and 10 up from the input's pivot, so it sits just beside that
                // grip.
                this.Params.Input[2].AddSource(slider);
                slider.Slider.Minimum = 0;
                slider.Slider.Maximum = 3;
                slider.Slider.DecimalPlaces = 2;
                slider.SetSliderValue(0.25m);
                slider.Attributes.Pivot = new System.Drawing.PointF(Params.Input[2].Attributes.Pivot.X - 275, Params.Input[2].Attributes.Pivot.Y - 10);
            }

            // Same pattern for the forces scale: range 0 to 3 with one decimal, starting at 1.0,
            // which matches the parameter's registered default, and placed 270 units left of the
            // grip.
            if (Params.Input[3].SourceCount == 0)
            {
                Attributes.ExpireLayout(); Attributes.PerformLayout();
                var slider = new GH_NumberSlider();
                slider.CreateAttributes();
                document.AddObject(slider, false);

                this.Params.Input[3].AddSource(slider);
                slider.Slider.Minimum = 0;
                slider.Slider.Maximum = 3;
                slider.Slider.DecimalPlaces = 1;
                slider.SetSliderValue(1.0m);
                slider.Attributes.Pivot = new System.Drawing.PointF(Params.Input[3].Attributes.Pivot.X - 270, Params.Input[3].Attributes.Pivot.Y - 10);
            }
            base.AddedToDocument(document);
            
        }
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "A model object", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Mirror plane", "mirror plane", "The plane to mirror the model", GH_ParamAccess.item);
            pManager.AddNumberParameter("Nodal radius", "nodal radius", "The circle radius that represents nodes", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Forces scale", "forces scale", "The scaling factor for the forces", GH_ParamAccess.item, 1.0);

            // Only the model is required, and the mirror plane has no default, so leaving it unset
            // means no mirroring.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;

            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[1].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[2].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[3].WireDisplay = GH_ParamWireDisplay.faint;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Forces", "forces ext", "The network's external forces", GH_ParamAccess.list);
            pManager.AddCurveParameter("Forces", "forces int", "The network's interim forces", GH_ParamAccess.list);
            pManager.AddCurveParameter("Bars in compression", "bars compression", "The bar of the network that bear compressive axial forces", GH_ParamAccess.list);
            pManager.AddCurveParameter("Bars in tension", "bars tension", "The bar of the network that bear tensile axial forces", GH_ParamAccess.list);
            // Generic rather than point access, because this output carries Circle objects when
            // the nodal radius is positive and Point3d values otherwise.
            pManager.AddGenericParameter("Nodes", "nodes", "The nodes of the network as points unless radius larger than 0 is provided", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without a readable model nothing is computed, and the only result is the warning on
            // the component.
            if (!GH_Converter.TryGetItem(DA, 0, out ModelWithDomain model))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model input is not valid.");
                return;
            }


            if (!GH_Converter.TryGetItem(DA, 1, out Plane mirrorPlane))
            {
                // A default Plane has zero axes, so its IsValid is false and the mirror branch
                // below is skipped.
                mirrorPlane = new Plane();
            }

            if (!GH_Converter.TryGetItem(DA, 2, out double nodeRadius))
            {
                nodeRadius = 0.0;
            }

            if (!GH_Converter.TryGetItem(DA, 3, out double forcesScale))
            {
                forcesScale = 1.0;
            }

            // Item1 holds the exterior force curves and Item2 the interim ones, matching outputs 0
            // and 1.
            var t = model.GetExteriorInteriorForces(forcesScale, nodeRadius);
            var ForcesExt = t.Item1;
            var ForcesInt = t.Item2;

            // Item3 of this tuple is not used here; Item1 holds the compression bars and Item2 the
            // tension bars.
            var nodesBars = model.GetNodesBars();
            var BarsComp = nodesBars.Item1;
            var BarsTens = nodesBars.Item2;
            // Item4 holds the node locations as points; they feed the point output and serve as
            // circle centres.
            var NodesP = nodesBars.Item4;


            var NodesC = new List<Circle>();

            // Node circles face the camera of the active Rhino view, so they look like discs from
            // the current viewpoint and need a recompute after the view turns. With no view they
            // lie in the world XY plane.
            RhinoView view = RhinoDoc.ActiveDoc.Views.ActiveView;
            view?.Redraw();
            var camDir = view?.ActiveViewport.CameraDirection ?? Vector3d.ZAxis;

            // A radius of 0 or less keeps the nodes as bare points, so no circles are built.
            if (nodeRadius > 0.0)
            {
                foreach (var pt in NodesP)
                {
                    NodesC.Add(new Circle(new Plane(pt, camDir), nodeRadius));
                }
            }
            if (mirrorPlane.IsValid)
            {
                // Each list starts as a copy of the original items, and the loops then append the
                // reflected ones. Every output therefore holds the originals followed by their
                // mirror images and is twice as long; for example, 4 compression bars become 8.
                var fExt = new List<Curve>(ForcesExt);
                var fInt = new List<Curve>(ForcesInt);
                var bComp = new List<Curve>(BarsComp);
                var bTens = new List<Curve>(BarsTens);
                var nP = new List<Point3d>(NodesP);

                // The plane is converted once to its equation form and reused for every reflected
                // point.
                var mirroredPlane = CompGeometry.PlaneAsEquation(mirrorPlane);
                foreach (Curve curve in ForcesExt)
                {
                    // Only the curve's end points are reflected, then joined by a straight
                    // LineCurve, so each mirrored copy is a straight segment between the mirrored
                    // ends.
                    fExt.Add(new LineCurve(CompGeometry.MirrorPt(curve.PointAtStart, mirroredPlane), CompGeometry.MirrorPt(curve.PointAtEnd, mirroredPlane)));
                }

                foreach (Curve curve in ForcesInt)
                {
                    fInt.Add(new LineCurve(CompGeometry.MirrorPt(curve.PointAtStart, mirroredPlane), CompGeometry.MirrorPt(curve.PointAtEnd, mirroredPlane)));
                }

                foreach (Curve curve in BarsComp)
                {
                    bComp.Add(new LineCurve(CompGeometry.MirrorPt(curve.PointAtStart, mirroredPlane), CompGeometry.MirrorPt(curve.PointAtEnd, mirroredPlane)));
                }

                foreach (Curve curve in BarsTens)
                {
                    bTens.Add(new LineCurve(CompGeometry.MirrorPt(curve.PointAtStart, mirroredPlane), CompGeometry.MirrorPt(curve.PointAtEnd, mirroredPlane)));
                }


                var NodesCC = new List<Circle>();

                // The mirrored nodes are appended to nP after the originals, and the circles below
                // are built from that combined list, so both halves get circles.
                foreach (var pt in NodesP)
                {
                    nP.Add(CompGeometry.MirrorPt(pt, mirroredPlane));
                }

                if (nodeRadius > 0.0)
                {
                    foreach (var ptt in nP)
                    {
                        // Mirrored circles still use the camera direction as their normal, not a
                        // reflected one, so they face the viewer like the originals.
                        NodesCC.Add(new Circle(new Plane(ptt, camDir), nodeRadius));
                    }
                }

                DA.SetDataList(0, fExt);
                DA.SetDataList(1, fInt);
                DA.SetDataList(2, bComp);
                DA.SetDataList(3, bTens);
                if (nodeRadius >0.0) 
                    DA.SetDataList(4, NodesCC);
                else
                    DA.SetDataList(4, nP);
            }
            else
            {
                DA.SetDataList(0, ForcesExt);
                DA.SetDataList(1, ForcesInt);
                DA.SetDataList(2, BarsComp);
                DA.SetDataList(3, BarsTens);
                if (nodeRadius > 0.0)
                    DA.SetDataList(4, NodesC);
                else
                    DA.SetDataList(4, NodesP);
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new("95811adb-b196-4087-9f6f-1792819814c5");
    }
}
