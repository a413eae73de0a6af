/*
 * Previews one step of a model's recorded transformation history in the Rhino viewport, as a
 * Grasshopper component with no outputs. SolveInstance copies the input model, rebuilds its
 * initial state and replays the recorded policies and forces up to the chosen step. It keeps a
 * snapshot taken just before the last replayed step for display. It fills six cached lists of
 * curves, bars, node disks and force arrows, each with its colour and thickness;
 * BeforeSolveInstance empties them and DrawViewportWires reads and draws them. The t input
 * animates the last step, and AddedToDocument wires sliders to the step, t and radius inputs when
 * they are unconnected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

using Libra.Core;

namespace Libra.GH_Integration {
    /// <summary>
    /// Represents a Libra component that visualizes a transformation applied to the Initial model
    /// </summary>
    public class VisualizeTransformations : BaseComponent {
        #region Appearance fields

        // Stylistic elements
        public static readonly double Tolerance = CompGeometry.Tolerance;
        /// <summary>
        /// Design-domain curves from FlatRegionsIn use the first colour and those from
        /// FlatRegionsOut the second, both at Domain_Thickness.
        /// </summary>
        public static readonly Color Domain_Color_In = Color.FromArgb(0, 0, 0);
        public static readonly Color Domain_Color_Out = Color.FromArgb(255, 0, 0);

        public static readonly int Domain_Thickness = 2;
        /// <summary>
        /// Compression and tension bars differ only by colour here; both use thickness 3.
        /// </summary>
        public static readonly Color Compression_Color = Color.FromArgb(5, 174, 255);
        public static readonly int Compression_Thickness = 3;
        public static readonly Color Tension_Color = Color.FromArgb(228, 77, 7);
        public static readonly int Tension_Thickness = 3;

        /// <summary>
        /// Internal forces, whose ids are in the model's Temp set, use the first colour; external
        /// forces use the second.
        /// </summary>
        public static readonly Color ForceInt_Color = Color.FromArgb(66, 190, 25);
        public static readonly Color ForceExt_Color = Color.FromArgb(0, 0, 0);

        public static readonly Color Label_FillColor = Color.FromArgb(255, 255, 255);
        public static readonly Color Label_TextColor = Color.FromArgb(255, 255, 255);
        public static readonly Color Label_BorderColor = Color.FromArgb(0, 0, 0);
        /// <summary>
        /// Node outlines use the same thickness as the domain curves, 2.
        /// </summary>
        public static readonly int Label_Thickness = Domain_Thickness;

        /// <summary>
        /// Shaded fill for the planar disk drawn inside each node circle, built from
        /// Label_FillColor.
        /// </summary>
        public static readonly DisplayMaterial Brep_FillMaterial = new DisplayMaterial(Label_FillColor);

        /// <summary>
        /// Draw caches for one solution: SolveInstance fills them, DrawViewportWires reads them and
        /// BeforeSolveInstance empties them. Each tuple carries the geometry with its display
        /// colour and thickness.
        /// </summary>
        private readonly List<Tuple<Curve, Color, int>> _domain = new List<Tuple<Curve, Color, int>>();
        private readonly List<Tuple<Line, Color, int>> _barsC = new List<Tuple<Line, Color, int>>();
        private readonly List<Tuple<Line, Color, int>> _barsT = new List<Tuple<Line, Color, int>>();
        /// <summary>
        /// Node entries hold the outline circle, its filled disk (null when none could be built),
        /// the outline colour, the fill material and the thickness.
        /// </summary>
        private readonly List<Tuple<Circle, Brep, Color, DisplayMaterial, int>> _nodes = new List<Tuple<Circle, Brep, Color, DisplayMaterial, int>>();
        /// <summary>
        /// Force entries hold start, end, arrowhead direction, colour, thickness and the two
        /// arrowhead size arguments. The internal forces are kept in a HashSet, so tuples with
        /// equal values collapse into one entry and are drawn once.
        /// </summary>
        private readonly HashSet<Tuple<Point3d, Point3d, Vector3d, Color, int, double, double>> _forcesInt = new HashSet<Tuple<Point3d, Point3d, Vector3d, Color, int, double, double>>();
        private readonly List<Tuple<Point3d, Point3d, Vector3d, Color, int, double, double>> _forcesExt = new List<Tuple<Point3d, Point3d, Vector3d, Color, int, double, double>>();

        #endregion

        /// <summary>
        /// Initializes a new instance of the VisualizeTransformations class.
        /// </summary>
        public VisualizeTransformations()
          : base("Visualize Transformations", "VisualizeTransformationations",
              "Visualize an intermediate generation step and animate using t param",
              ComponentCategory.Model, Properties.Resources.icon_question) {
        }

        /// <summary>
        /// Method that gets invoked when the component is added to the canvas
        /// </summary>
        /// <param name="document">The affected document</param>
        public override void AddedToDocument(GH_Document document) {
            // Only an unconnected input gets a slider, so existing wires are kept. The layout is
            // refreshed first so that the input's pivot, which is read below to place the slider,
            // is current.
            if (Params.Input[1].SourceCount == 0) {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                var step = new GH_NumberSlider();
                step.CreateAttributes();
                _ = document.AddObject(step, false);
                Params.Input[1].AddSource(step);

                // The slider gives integers from 1 to 10 and starts at 1. SolveInstance still
                // checks the step against the model's history count, so a value above that count
                // produces an error.
                step.Slider.Minimum = 1;
                step.Slider.Maximum = 10;
                step.Slider.DecimalPlaces = 0;
                step.SetSliderValue(1);

                PointF pivot = Params.Input[1].Attributes.Pivot;
                // Places the slider 310 units left of and 10 units above the input grip, so it
                // sits beside the component.
                step.Attributes.Pivot = new PointF(pivot.X - 310, pivot.Y - 10);
            }

            if (Params.Input[2].SourceCount == 0) {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                var tParam = new GH_NumberSlider();
                tParam.CreateAttributes();
                _ = document.AddObject(tParam, false);
                Params.Input[2].AddSource(tParam);

                // t runs from 0 to 1 in steps of 0.01 and starts at 0, which shows the state
                // before the last step.
                tParam.Slider.Minimum = 0;
                tParam.Slider.Maximum = 1;
                tParam.Slider.DecimalPlaces = 2;
                tParam.SetSliderValue(0);

                PointF pivot = Params.Input[2].Attributes.Pivot;
                tParam.Attributes.Pivot = new PointF(pivot.X - 310, pivot.Y - 10);
            }

            if (Params.Input[3].SourceCount == 0) {
                Attributes.ExpireLayout();
                Attributes.PerformLayout();
                var nodeRad = new GH_NumberSlider();
                nodeRad.CreateAttributes();
                _ = document.AddObject(nodeRad, false);
                Params.Input[3].AddSource(nodeRad);

                nodeRad.Slider.Minimum = 0;
                nodeRad.Slider.Maximum = 1;
                nodeRad.Slider.DecimalPlaces = 2;
                // Starts at 0.25. While this slider is wired, its value replaces the registered
                // default radius of 0.5.
                nodeRad.SetSliderValue(0.25m);

                PointF pivot = Params.Input[3].Attributes.Pivot;
                nodeRad.Attributes.Pivot = new PointF(pivot.X - 310, pivot.Y - 10);
            }

            base.AddedToDocument(document);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {
            // The input order fixes the indices used in SolveInstance and AddedToDocument: 0
            // model, 1 step, 2 t, 3 radius, 4 force scale, 5 arrow size, 6 arrow thickness.
            pManager.AddGenericParameter("ModelWithDomain", "M", "The model with domain", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Step", "S", "The transformation step", GH_ParamAccess.item);
            pManager.AddNumberParameter("t param", "t", "The t param along the step", GH_ParamAccess.item);
            pManager.AddNumberParameter("Sphere radius", "nodal radius", "The sphere radius that represents nodes", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Forces scale", "forces scale", "The scaling factor for the forces", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Arrowhead size", "arrow size", "The arrowhead size", GH_ParamAccess.item, 25.0);
            pManager.AddIntegerParameter("Force vector thickness", "force thickness", "The arrows' thickness", GH_ParamAccess.item, 2);

            // Only the display settings are optional and fall back to their defaults; model, step
            // and t must be supplied.
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;

            pManager[0].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[1].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[2].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[3].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[4].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[5].WireDisplay = GH_ParamWireDisplay.faint;
            pManager[6].WireDisplay = GH_ParamWireDisplay.faint;
        }

        /// <summary>
        /// There are no outputs, because the component's only result is the viewport preview.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) { }

        /// <summary>
        /// This method is used to clear the cache of viewable items on each iteration
        /// </summary>
        protected override void BeforeSolveInstance() {
            // The caches are cleared once per solution, not once per SolveInstance call. If
            // SolveInstance runs for several input items in one solution, the geometry from all of
            // them accumulates and is drawn together.
            _domain.Clear();
            _forcesExt.Clear();
            _forcesInt.Clear();
            _nodes.Clear();
            _barsC.Clear();
            _barsT.Clear();
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            // Without a valid model nothing is cached, so the preview stays empty.
            if (!GH_Converter.TryGetItem(DA, 0, out ModelWithDomain model)) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The model input is not valid.");
                return;
            }

            // Shows how many recorded steps can be replayed.
            Message = "Transformation steps: " + model.PoliciesHistory.Count;

            // Step and t are read without checking the result, and only an upper bound is enforced
            // on the step. A negative step skips the replay loop, leaves displayModel empty and
            // matches none of the display branches below, so only the domain and external forces
            // are drawn.
            GH_Converter.TryGetItem(DA, 1, out int step);
            GH_Converter.TryGetItem(DA, 2, out double t_Param);
            if (step > model.PoliciesHistory.Count) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The step input exceeds the transformation steps.");
                return;
            }

            // Radius and force scale must be readable numbers; arrow size and thickness below are
            // taken without a check.
            if (!GH_Converter.TryGetItem(DA, 3, out double rad)) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The nodal radius is not valid.");
                return;
            }

            if (!GH_Converter.TryGetItem(DA, 4, out double scaleForce)) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The scale force input is not valid.");
                return;
            }

            GH_Converter.TryGetItem(DA, 5, out double arrowSize);
            GH_Converter.TryGetItem(DA, 6, out int forcesThickness);

            // Get initial model
            var prevModel = new ModelWithDomain(model);
            // currModel restarts from the initial model, while prevModel, a copy of the input,
            // supplies the recorded histories to replay.
            var currModel = new ModelWithDomain(prevModel.InitialModel);
            var displayModel = new ModelWithDomain();

            // With step 0 nothing is replayed, and the initial state is shown.
            if (step == 0) {
                displayModel = new ModelWithDomain(currModel);
            }

            // currModel keeps its own copy of the initial model, separate from the one in
            // prevModel.
            currModel.InitialModel = new ModelWithDomain(prevModel.InitialModel);
            // Replays the recorded steps 1 through step on a copy of the initial model. The
            // histories are keyed from 1, so step may reach their count, as checked above.
            for (int i = 1; i < step + 1; i++) {
                // if is last step
                if (i == step && step != 0) {
                    // The snapshot is taken before step i is applied, so displayModel holds the
                    // state before the chosen step while currModel ends with that step applied; t
                    // animates between the two. For step 3, displayModel is the state after steps
                    // 1 and 2.
                    displayModel = new ModelWithDomain(currModel);
                };

                // apply transform on the model
                currModel.UpdatePoliciesHistory(prevModel.PoliciesHistory[i].Item1, prevModel.PoliciesHistory[i].Item2, prevModel.PoliciesHistory[i].Item3, prevModel.PoliciesHistory[i].Item4, prevModel.PoliciesHistory[i].Item5, prevModel.PoliciesHistory[i].Item6, prevModel.PoliciesHistory[i].Item7);
                // SaveRebuildInfo receives the step's recorded forces before UpdateModel applies
                // them together with the policy's fourth and fifth items.
                currModel.SaveRebuildInfo(prevModel.ForcesHistory[i]);
                currModel.UpdateModel(prevModel.ForcesHistory[i], prevModel.PoliciesHistory[i].Item4, prevModel.PoliciesHistory[i].Item5);
            }

            // Show domain
            foreach (Curve curve in currModel.Designdomain.FlatRegionsIn) {
                // The domain is taken from currModel, so it already shows the chosen step applied,
                // even when t is 0.
                _domain.Add(new Tuple<Curve, Color, int>(curve, Domain_Color_In, Domain_Thickness));
            }
            foreach (Curve curve in currModel.Designdomain.FlatRegionsOut) {
                _domain.Add(new Tuple<Curve, Color, int>(curve, Domain_Color_Out, Domain_Thickness));
            }

            // Show external forces
            foreach (Force force in currModel.Forces) {
                // Forces whose ids are not in Temp are treated as external and are drawn at every
                // step and every t.
                if (!currModel.Temp.Contains(force.Id)) {
                    Point3d start, end;
                    // Example with a unit Direction, anchor at the origin, Direction (1,0,0),
                    // Magnitude 10, scaleForce 0.5 and rad 0.25. A pulling force runs from
                    // (0.25,0,0) to (5.25,0,0), with its tip away from the node circle. A pushing
                    // force runs from (-5.25,0,0) to (-0.25,0,0), with its tip at the circle.
                    if (!force.IsPushing) {

                        start = force.Anchor.Coord + (force.Direction * rad);
                        end = force.Anchor.Coord + (force.Direction * ((force.Magnitude * scaleForce) + rad));
                    } else {
                        start = force.Anchor.Coord - (force.Direction * ((force.Magnitude * scaleForce) + rad));
                        end = force.Anchor.Coord - (force.Direction * rad);
                    };
                    // The arrowhead vector is the scaled force. The trailing 0 is passed together
                    // with arrowSize as the arrowhead's two size arguments.
                    _forcesExt.Add(new Tuple<Point3d, Point3d, Vector3d, Color, int, double, double>(start, end, force.Direction * force.Magnitude * scaleForce, ForceExt_Color, forcesThickness, arrowSize, 0));
                }
            }

            // Step 0, and step 1 with t at 0, both show the initial state: nodes and internal
            // forces only, with no bars.
            if (step == 0 || (step == 1 && t_Param == 0)) {
                // Show nodes
                foreach (RealNumericNode node in displayModel.NodesInFormDiagram) {
                    var circle = new Circle(node.Coord, rad);
                    // A planar disk gives the node its filled face; a zero radius gives none.
                    _nodes.Add(new Tuple<Circle, Brep, Color, DisplayMaterial, int>(circle, Brep.CreatePlanarBreps(circle.ToNurbsCurve(), Tolerance)?.FirstOrDefault(), Label_BorderColor, Brep_FillMaterial, Label_Thickness));
                }

                // Show internal forces
                foreach (Force force in displayModel.Forces) {
                    // Internal forces are those whose ids are in Temp; their arrows are placed in
                    // the same way as the external ones.
                    if (displayModel.Temp.Contains(force.Id)) {
                        Point3d start, end;

                        if (!force.IsPushing) {
                            start = force.Anchor.Coord + (force.Direction * rad);
                            end = force.Anchor.Coord + (force.Direction * ((force.Magnitude * scaleForce) + rad));
                        } else {
                            start = force.Anchor.Coord - (force.Direction * ((force.Magnitude * scaleForce) + rad));
                            end = force.Anchor.Coord - (force.Direction * rad);
                        };
                        _forcesInt.Add(new Tuple<Point3d, Point3d, Vector3d, Color, int, double, double>(start, end, force.Direction * force.Magnitude * scaleForce, ForceInt_Color, forcesThickness, arrowSize, 0));
                    }
                }
            } else if (step > 0) {
                // At t 0 the full state before the last step is shown, including its bars.
                if (t_Param == 0) {
                    // Show nodes
                    foreach (RealNumericNode node in displayModel.NodesInFormDiagram) {
                        var circle = new Circle(node.Coord, rad);
                        _nodes.Add(new Tuple<Circle, Brep, Color, DisplayMaterial, int>(circle, Brep.CreatePlanarBreps(circle.ToNurbsCurve(), Tolerance)?.FirstOrDefault(), Label_BorderColor, Brep_FillMaterial, Label_Thickness));
                    }

                    // Show internal forces
                    foreach (Force force in displayModel.Forces) {
                        if (displayModel.Temp.Contains(force.Id)) {
                            Point3d start, end;

                            if (!force.IsPushing) {
                                start = force.Anchor.Coord + (force.Direction * rad);
                                end = force.Anchor.Coord + (force.Direction * ((force.Magnitude * scaleForce) + rad));
                            } else {
                                start = force.Anchor.Coord - (force.Direction * ((force.Magnitude * scaleForce) + rad));
                                end = force.Anchor.Coord - (force.Direction * rad);
                            };
                            _forcesInt.Add(new Tuple<Point3d, Point3d, Vector3d, Color, int, double, double>(start, end, force.Direction * force.Magnitude * scaleForce, ForceInt_Color, forcesThickness, arrowSize, 0));
                        }
                    }

                    // Show bars
                    foreach (Bar bar in displayModel.Bars) {
                        // Both kinds go into _barsC here. The colour and thickness in the tuple
                        // carry the difference, and _barsC and _barsT are drawn in the same way.
                        if (bar.isInCompression) {
                            _barsC.Add(new Tuple<Line, Color, int>(new Line(bar.Form_a.Coord, bar.Form_b.Coord), Compression_Color, Compression_Thickness));
                        } else {
                            _barsC.Add(new Tuple<Line, Color, int>(new Line(bar.Form_a.Coord, bar.Form_b.Coord), Tension_Color, Tension_Thickness));
                        }
                    }
                } else {
                    // For any t other than 0, the last node of currModel is the animated one. It
                    // is left out of the node loop below, and bars that meet it grow toward it.
                    Point3d lastNode = currModel.NodesInFormDiagram[currModel.NodesInFormDiagram.Length - 1].Coord;
                    var circle = new Circle(lastNode, rad);
                    for (int i = 0; i < currModel.NodesInFormDiagram.Length - 1; i++) {
                        var nodeCircle = new Circle(currModel.NodesInFormDiagram[i].Coord, rad);
                        _nodes.Add(new Tuple<Circle, Brep, Color, DisplayMaterial, int>(nodeCircle, Brep.CreatePlanarBreps(nodeCircle.ToNurbsCurve(), Tolerance)?.FirstOrDefault(), Label_BorderColor, Brep_FillMaterial, Label_Thickness));
                    }

                    // Collects the far ends of bars that meet the last node, so that internal
                    // forces anchored there are drawn during the animation.
                    var overLapping = new HashSet<Point3d>();
                    foreach (Bar bar in currModel.Bars) {
                        var curve = new LineCurve(bar.Form_a.Coord, bar.Form_b.Coord);
                        if (CompGeometry.IsPtOnSegment(lastNode, curve)) {

                            // Only ends farther than Tolerance from the last node count as far
                            // ends, so a bar ending at the node adds just its other end.
                            if (lastNode.DistanceTo(bar.Form_a.Coord) > Tolerance) {
                                _ = overLapping.Add(bar.Form_a.Coord);
                            }

                            if (lastNode.DistanceTo(bar.Form_b.Coord) > Tolerance) {
                                _ = overLapping.Add(bar.Form_b.Coord);
                            }

                            // Takes the first crossing of the node circle with the bar. With rad
                            // 0, or not smaller than the bar length, there is none, and the bar
                            // runs to the node itself.
                            CurveIntersections intersection = Intersection.CurveCurve(circle.ToNurbsCurve(), curve, Tolerance, Tolerance);

                            // p_int is where the growing bar stops: on the node circle, or at the
                            // node itself.
                            Point3d p_int = intersection.Count > 0 ? intersection[0].PointA : lastNode;
                            Point3d p_start = default;
                            // The bar grows from whichever end lies away from the last node,
                            // trimmed by rad around that end. If both ends lie within Tolerance of
                            // the node, p_start keeps its default, the origin.
                            if (bar.Form_a.Coord.DistanceTo(lastNode) > Tolerance) {
                                CurveIntersections int_start = Intersection.CurveCurve((new Circle(bar.Form_a.Coord, rad)).ToNurbsCurve(), curve, Tolerance, Tolerance);
                                p_start = int_start.Count > 0 ? int_start[0].PointA : bar.Form_a.Coord;
                            } else if (bar.Form_b.Coord.DistanceTo(lastNode) > Tolerance) {
                                CurveIntersections int_start = Intersection.CurveCurve((new Circle(bar.Form_b.Coord, rad)).ToNurbsCurve(), curve, Tolerance, Tolerance);
                                p_start = int_start.Count > 0 ? int_start[0].PointA : bar.Form_b.Coord;
                            }

                            var line = new LineCurve(p_start, p_int);

                            Point3d end;
                            // The bar reaches p_int at t 0.95 and stays there, which leaves the
                            // last 5% for showing the node. At t 0.475 the end is halfway from
                            // p_start to p_int.
                            if (t_Param <= 0.95) {
                                end = line.PointAtNormalizedLength(t_Param / 0.95);
                            } else {
                                end = p_int;
                            }

                            var trimmedLine = new Line(p_start, end);

                            if (bar.isInCompression) {
                                _barsC.Add(new Tuple<Line, Color, int>(trimmedLine, Compression_Color, Compression_Thickness));
                                // Force arrows ride on the growing end only while t is below 0.95.
                                if (t_Param < 0.95) {
                                    // direction runs from the last node to the point rad along the
                                    // bar from Form_a. When the node sits at either end, this
                                    // points along the bar away from the node. The compression
                                    // arrow ends at the growing end, points that way, and is
                                    // ForceMagnitude times scaleForce long.
                                    Point3d point = curve.PointAtLength(rad);
                                    Vector3d direction = point - lastNode;
                                    _ = direction.Unitize();
                                    Point3d startPoint = new Point3d(end.X - (direction.X * bar.ForceMagnitude * scaleForce), end.Y - (direction.Y * bar.ForceMagnitude * scaleForce), end.Z - (direction.Z * bar.ForceMagnitude * scaleForce));
                                    _forcesInt.Add(new Tuple<Point3d, Point3d, Vector3d, Color, int, double, double>(startPoint, end, direction, ForceInt_Color, forcesThickness, arrowSize, 0));
                                }
                            } else {
                                _barsT.Add(new Tuple<Line, Color, int>(trimmedLine, Tension_Color, Tension_Thickness));
                                if (t_Param < 0.95) {
                                    Point3d point = curve.PointAtLength(rad);
                                    // For tension the vector is reversed: the arrow starts at the
                                    // growing end and points toward the last node.
                                    Vector3d direction = lastNode - point;
                                    _ = direction.Unitize();
                                    Point3d endPoint = new Point3d(end.X + (direction.X * bar.ForceMagnitude * scaleForce), end.Y + (direction.Y * bar.ForceMagnitude * scaleForce), end.Z + (direction.Z * bar.ForceMagnitude * scaleForce));
                                    _forcesInt.Add(new Tuple<Point3d, Point3d, Vector3d, Color, int, double, double>(end, endPoint, direction, ForceInt_Color, forcesThickness, arrowSize, 0));
                                }
                            }
                        } else {
                            // Bars that do not meet the last node are trimmed by rad at both ends,
                            // so they stop at the node circles. For a bar of length 4 and rad
                            // 0.25, the line runs from 0.25 to 3.75 along it from Form_a.
                            Point3d start = curve.PointAtLength(rad);
                            Point3d end = curve.PointAtLength(bar.Length - rad);
                            if (bar.isInCompression) {
                                _barsC.Add(new Tuple<Line, Color, int>(new Line(start, end), Compression_Color, Compression_Thickness));
                            } else {
                                _barsT.Add(new Tuple<Line, Color, int>(new Line(start, end), Tension_Color, Tension_Thickness));
                            }
                        }
                    }

                    // Only Temp forces are drawn in this loop; the external ones were already
                    // cached above.
                    foreach (Force force in currModel.Forces) {
                        Point3d start, end;
                        // Forces at the far end of a bar that meets the last node are drawn at
                        // every t.
                        if (currModel.Temp.Contains(force.Id) && overLapping.Contains(force.Anchor.Coord)) {
                            if (!force.IsPushing) {
                                start = force.Anchor.Coord + (force.Direction * rad);
                                end = force.Anchor.Coord + (force.Direction * ((force.Magnitude * scaleForce) + rad));
                            } else {
                                start = force.Anchor.Coord - (force.Direction * ((force.Magnitude * scaleForce) + rad));
                                end = force.Anchor.Coord - (force.Direction * rad);
                            }
                            _forcesInt.Add(new Tuple<Point3d, Point3d, Vector3d, Color, int, double, double>(start, end, force.Direction * force.Magnitude * scaleForce, ForceInt_Color, forcesThickness, arrowSize, 0));
                        } else if (currModel.Temp.Contains(force.Id) && !overLapping.Contains(force.Anchor.Coord)) {
                            // Forces anchored away from the last node are drawn as usual.
                            if (force.Anchor.Coord.DistanceTo(lastNode) > Tolerance) {
                                if (!force.IsPushing) {
                                    start = force.Anchor.Coord + (force.Direction * rad);
                                    end = force.Anchor.Coord + (force.Direction * ((force.Magnitude * scaleForce) + rad));
                                } else {
                                    start = force.Anchor.Coord - (force.Direction * ((force.Magnitude * scaleForce) + rad));
                                    end = force.Anchor.Coord - (force.Direction * rad);
                                }
                            } else {
                                // Forces at the last node itself are held back until t reaches
                                // 0.95. The node's circle is added only here, once for each such
                                // force, so without a Temp force at that node its circle is not
                                // drawn.
                                if (t_Param >= 0.95) {
                                    if (!force.IsPushing) {
                                        start = force.Anchor.Coord + (force.Direction * rad);
                                        end = force.Anchor.Coord + (force.Direction * ((force.Magnitude * scaleForce) + rad));
                                    } else {

                                        start = force.Anchor.Coord - (force.Direction * ((force.Magnitude * scaleForce) + rad));
                                        end = force.Anchor.Coord - (force.Direction * rad);
                                    }
                                    _nodes.Add(new Tuple<Circle, Brep, Color, DisplayMaterial, int>(circle, Brep.CreatePlanarBreps(circle.ToNurbsCurve(), Tolerance)?.FirstOrDefault(), Label_BorderColor, Brep_FillMaterial, Label_Thickness));
                                } else {
                                    continue;
                                }
                            }
                            _forcesInt.Add(new Tuple<Point3d, Point3d, Vector3d, Color, int, double, double>(start, end, force.Direction * force.Magnitude * scaleForce, ForceInt_Color, forcesThickness, arrowSize, 0));
                        }
                    }
                }
            }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args) {
            base.DrawViewportWires(args);

            // DepthMode stays set on the display between calls, so each drawing uses the mode set
            // last. The order of the loops below therefore decides which mode applies to each kind
            // of geometry.
            for (int i = 0; i < _domain.Count; i++) {
                Tuple<Curve, Color, int> cc = _domain[i];

                args.Display.DepthMode = DepthMode.AlwaysInBack;
                args.Display.DrawCurve(cc.Item1, cc.Item2, cc.Item3);
            }

            for (int i = 0; i < _forcesExt.Count; i++) {
                Tuple<Point3d, Point3d, Vector3d, Color, int, double, double> forceExt = _forcesExt[i];

                // External forces use whatever mode the domain loop left, if any domain curve was
                // drawn.
                args.Display.DrawLine(new Line(forceExt.Item1, forceExt.Item2), forceExt.Item4, forceExt.Item5);
                args.Display.DrawArrowHead(forceExt.Item2, forceExt.Item3, forceExt.Item4, forceExt.Item6, forceExt.Item7);
            }
            // The internal forces come from a HashSet, so they are enumerated in no defined order.
            foreach (Tuple<Point3d, Point3d, Vector3d, Color, int, double, double> forceInt in _forcesInt) {
                args.Display.DrawLine(new Line(forceInt.Item1, forceInt.Item2), forceInt.Item4, forceInt.Item5);
                args.Display.DepthMode = DepthMode.AlwaysInBack;
                args.Display.DrawArrowHead(forceInt.Item2, forceInt.Item3, forceInt.Item4, forceInt.Item6, forceInt.Item7);
            }

            for (int i = 0; i < _barsC.Count; i++) {
                Tuple<Line, Color, int> barC = _barsC[i];

                // Each bar line is drawn before the mode is set, so it uses the mode left by the
                // previous drawing.
                args.Display.DrawLine(barC.Item1, barC.Item2, barC.Item3);
                args.Display.DepthMode = DepthMode.AlwaysInBack;
            }

            for (int i = 0; i < _barsT.Count; i++) {
                Tuple<Line, Color, int> cbarT = _barsT[i];

                args.Display.DrawLine(cbarT.Item1, cbarT.Item2, cbarT.Item3);
                args.Display.DepthMode = DepthMode.AlwaysInBack;
            }

            for (int i = 0; i < _nodes.Count; i++) {
                Tuple<Circle, Brep, Color, DisplayMaterial, int> node = _nodes[i];

                // The disk is filled first, and then the outline circle is drawn in front of other
                // geometry. A null disk, such as one from a zero radius, leaves only the circle.
                if (node.Item2 != null) args.Display.DrawBrepShaded(node.Item2, node.Item4);
                args.Display.DepthMode = DepthMode.AlwaysInFront;
                args.Display.DrawCircle(node.Item1, node.Item3, node.Item5);
            }
        }

        /// <summary>
        /// Keeps the component hidden from the toolbar.
        /// </summary>
        public override GH_Exposure Exposure {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid {
            // Grasshopper identifies this component type in saved definitions by this value.
            get { return new Guid("be0ca08c-ccf3-46ff-9706-9cc61b987cff"); }
        }
    }
}
