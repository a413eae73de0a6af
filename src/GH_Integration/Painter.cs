/*
 * Gathers display geometry for a structural model's form, force and topological diagrams, then
 * either draws it in a Grasshopper preview or adds it to a Rhino document. The geometry is held as
 * meshes, lines, arcs, arrowheads and text dots, and a running bounding box is kept alongside. The
 * Build methods only append to these lists. Draw and Bake read the lists without changing them, so
 * the same contents are drawn on every redraw until Clear or Init empties them. Colours and
 * thicknesses come from the static fields, and a highlight flag swaps in the highlight colour.
 */
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using Libra.Core;
using System.Drawing;

namespace Libra.GH_Integration
{
    /// <summary>
    /// Responsible for everything that has to do with drawing/graphics in Libra.
    /// </summary>
    public class Painter
    {
        #region STATIC ICONS AND COLORS
        public static readonly Color Compression_Color    = Color.FromArgb(5, 174, 225);
        public static readonly int Compression_Thickness  = 5;
        public static readonly Color Tension_Color        = Color.FromArgb(228, 77, 7);
        public static readonly int Tension_Thickness      = 5;
        public static readonly Color Highlight_Color      = Color.FromArgb(0, 0, 0);
        public static readonly Color Force_Color          = Color.FromArgb(66, 190, 25);
        public static readonly double Force_ArrowSize     = 40;
        public static readonly int Force_Thickness        = 4;

        public static readonly int Label_TextHeight       = 20;
        public static readonly Color Label_FillColor      = Color.FromArgb(255, 255, 255);
        public static readonly Color Label_TextColor      = Color.FromArgb(0, 0, 0);
        public static readonly Color Label_BorderColor    = Color.FromArgb(0, 0, 0);

        public static readonly Color Face_Label_FillColor = Color.Transparent;
        public static readonly Color Face_Label_BorderColor= Color.FromArgb(254, 255, 255, 255);

        /// <summary>
        /// An alpha of 150 out of 255 makes force-diagram faces partly see-through, so lines behind
        /// them stay visible.
        /// </summary>
        public static readonly Color Face_FillColor       = Color.FromArgb(150, 255, 255, 255);

        /// <summary>
        /// Fraction of the perpendicular of (b - a) by which a curved topological edge's midpoint
        /// is pushed off its chord; BuildEdge and BuildFace both use it.
        /// </summary>
        public static readonly double SagRatio_Topo_Edge  = 0.3;
        public static readonly double TopoEdgeAngle       = 5;
        #endregion


        private readonly List<Tuple<Mesh, Color>> Faces;
        private readonly List<Tuple<Line, Color, int>> Lines;
        private readonly List<Tuple<Arc, Color, int>> Arcs;
        /// <summary>
        /// Tip point, direction, colour, then the two sizes handed to DrawArrowHead; the builders
        /// store Force_ArrowSize and zero.
        /// </summary>
        private readonly List<Tuple<Point3d, Vector3d, Color, double, double>> Arrows;
        /// <summary>
        /// Text dot followed by its fill, text and border colours, in the order DrawDot takes them.
        /// </summary>
        private readonly List<Tuple<TextDot, Color, Color, Color>> Labels;

        /// <summary>
        /// BoundingBox is a struct and Union changes it in place, which is why this field is not
        /// readonly; starting from Empty lets the first union take the shape's own box.
        /// </summary>
        private BoundingBox BBox;
        /// <summary>
        /// Grows only with lines and arcs; labels and faces do not widen it.
        /// </summary>
        public BoundingBox BoundingBox => BBox;



        public Painter()
        {
            Faces  = new List<Tuple<Mesh, Color>>();
            Lines  = new List<Tuple<Line, Color, int>>();
            Arrows = new List<Tuple<Point3d, Vector3d, Color, double, double>>();
            Arcs   = new List<Tuple<Arc, Color, int>>();
            Labels = new List<Tuple<TextDot, Color, Color, Color>>();
            BBox = BoundingBox.Empty;
        }


        public void Clear()
        {
            Faces.Clear();
            Lines.Clear();
            Arrows.Clear();
            Arcs.Clear();
            Labels.Clear();
            // Resetting the box here keeps earlier builds from widening the extent of the next
            // one.
            BBox = BoundingBox.Empty;
        }
        public void Init()
        {
            Clear();
        }

        #region Drawing/Baking
        /// <summary>
        /// Internal: to be considered read-only.
        /// </summary>
        /// <param name="args"></param>
        public void Draw(IGH_PreviewArgs args)
        {
            foreach (var t in Faces)
            {
                // The false-colour pass shows the mesh's vertex colours, and the shaded pass then
                // lays the stored colour on as the material diffuse.
                args.Display.DrawMeshFalseColors(t.Item1);
                var mat = new DisplayMaterial {Diffuse = t.Item2};
                args.Display.DrawMeshShaded(t.Item1, mat);
            }
            foreach (var t in Lines)
            {
                args.Display.DrawLine(t.Item1, t.Item2, t.Item3);
            }
            foreach (var t in Arcs)
            {
                args.Display.DrawArc(t.Item1, t.Item2, t.Item3);
            }
            foreach (var t in Arrows)
            {
                args.Display.DrawArrowHead(t.Item1, t.Item2, t.Item3, t.Item4, t.Item5);
            }
            // Labels draw in front of geometry; the depth mode is then given back for what the
            // pipeline draws next.
            var depthMode = args.Display.DepthMode;
            foreach (var t in Labels)
            {
                args.Display.DepthMode = DepthMode.AlwaysInFront;
                args.Display.DrawDot(t.Item1, t.Item2, t.Item3, t.Item4);
            }
            args.Display.DepthMode = depthMode;

        }
        /// <summary>
        /// Adds what the painter holds to the document, each piece in its colour; an arrowhead is
        /// the decoration of the line it was built with, which its vector spans from tail to tip.
        /// The new ids are appended to obj_ids.
        /// </summary>
        public void Bake(RhinoDoc doc, List<Guid> obj_ids)
        {
            // ColorFromObject makes Rhino show the stored colour instead of the layer colour.
            ObjectAttributes Coloured(Color colour) => new ObjectAttributes { ObjectColor = colour, ColorSource = ObjectColorSource.ColorFromObject };

            foreach (var t in Faces) obj_ids.Add(doc.Objects.AddMesh(t.Item1, Coloured(t.Item2)));
            foreach (var t in Lines)
            {
                var attributes = Coloured(t.Item2);
                // An arrow belongs to a line when its tip equals the line's end exactly and tip
                // minus vector falls on the line's start. For example, a pulling force at anchor
                // (0,0,0) along (1,0,0) with magnitude 2 has line (0,0,0)→(2,0,0) and arrow tip
                // (2,0,0), vector (2,0,0); tip minus vector is (0,0,0), so it matches. Arrows are
                // never baked on their own.
                if (Arrows.Any(a => a.Item1 == t.Item1.To && (a.Item1 - a.Item2).DistanceTo(t.Item1.From) < 1e-9)) attributes.ObjectDecoration = ObjectDecoration.EndArrowhead;
                obj_ids.Add(doc.Objects.AddLine(t.Item1, attributes));
            }
            foreach (var t in Arcs) obj_ids.Add(doc.Objects.AddArc(t.Item1, Coloured(t.Item2)));
            // A dot's object colour is its fill colour; its text and border colours are not
            // carried over.
            foreach (var t in Labels) obj_ids.Add(doc.Objects.AddTextDot(t.Item1, Coloured(t.Item2)));
        }
        #endregion Drawing/Baking

        #region Graphics Builders
        #region Form Side
        #region High Level
        public void BuildFormElement(FormElement e, bool highlight = false)
        {
            // Form elements that are neither bars nor forces add nothing.
            switch (e)
            {
                case Bar bar: BuildBar(bar, highlight); break;
                case Force force: BuildForce(force, highlight); break;
            }
        }

        public void BuildBar(Bar bar, bool highlight = false)
        {
            var ln = new Line(bar.Form_a.Coord, bar.Form_b.Coord);
            // Highlighting changes only the colour; thickness still follows the compression state.
            var col = highlight ? Highlight_Color : (bar.IsInCompression ? Compression_Color : Tension_Color);
            var thickness = bar.IsInCompression ? Compression_Thickness : Tension_Thickness;
            Lines.Add(new Tuple<Line, Color, int>(ln, col, thickness));
            BBox.Union(ln.BoundingBox);
        }

        public void BuildForce(Force force, bool highlight = false)
        {
            Point3d b;
            Point3d a;
            // A pushing force's arrow ends at the anchor, with the line trailing behind it; a
            // pulling force's line starts at the anchor. With anchor (0,0,0), direction (1,0,0)
            // and magnitude 2, pushing gives (-2,0,0)→(0,0,0) and pulling gives (0,0,0)→(2,0,0).
            if (force.IsPushing)
            {
                b = force.Anchor.Coord - force.Magnitude * force.Direction;
                a = force.Anchor.Coord;
            }
            else
            {
                b = force.Anchor.Coord;
                a = force.Anchor.Coord + force.Magnitude * force.Direction;
            }

            var ln = new Line(b, a);
            // The arrow vector always points along Direction, whichever way the force acts.
            var vec = force.Magnitude * force.Direction;
            var col = highlight ? Highlight_Color : Force_Color;
            Arrows.Add(new Tuple<Point3d, Vector3d, Color, double, double>(a, vec, col, Force_ArrowSize, 0d));
            Lines.Add(new Tuple<Line, Color, int>(ln, col, Force_Thickness));
            BBox.Union(ln.BoundingBox);
        }
        #endregion High Level

        #region Low Level
        public void BuildEdge(Edge edge, bool inForceDiagram = true, bool inTopoDiagram = true, bool highlight = false)
        {
            Color col;
            int thickness;
            // Force edges are tested first, so IsPushing picks compression or tension only for the
            // other edge types.
            if (edge.EdgeType == EdgeType.Force_Single || edge.EdgeType==EdgeType.Force_Double)
            {
                col       = highlight ? Highlight_Color : Force_Color;
                thickness = Force_Thickness;
            }
            else if (edge.IsPushing)
            {
                col       =   highlight ? Highlight_Color : Compression_Color;
                thickness = Compression_Thickness;
            }
            else
            {
                col       =  highlight ? Highlight_Color : Tension_Color;
                thickness = Tension_Thickness;
            }

            if (inForceDiagram)
            {
                var ln = new Line(edge.Force_a.Coord, edge.Force_b.Coord);
                Lines.Add(new Tuple<Line, Color, int>(ln, col, thickness));
                BBox.Union(ln.BoundingBox);
                // Only single force edges get an arrowhead, at Force_b and aimed from Force_a;
                // double force edges stay plain.
                if (edge.EdgeType == EdgeType.Force_Single)
                {
                    var vec = (edge.Force_b.Coord - edge.Force_a.Coord);
                    Arrows.Add(new Tuple<Point3d, Vector3d, Color, double, double>(edge.Force_b.Coord, vec, col, Force_ArrowSize, 0));
                }
            }
            if (inTopoDiagram)
            {
                // Edges lying in between are drawn straight; every other side is drawn as an arc
                // bulging off the chord.
                if (edge.TopoEdgeSide == Side.InBetween_On)
                {
                    var ln = new Line(edge.Topo_a.GraphCoord.ToPoint3d(), edge.Topo_b.GraphCoord.ToPoint3d());
                    Lines.Add(new Tuple<Line, Color, int>(ln, col, thickness));
                    BBox.Union(ln.BoundingBox);
                }
                else
                {
                    var a = edge.Topo_a.GraphCoord;
                    var b = edge.Topo_b.GraphCoord;
                    // Any side other than Left_Inside bulges to the right.
                    var vec = edge.TopoEdgeSide == Side.Left_Inside ? (b - a).OrthogonalToLeft : (b - a).OrthogonalToRight;
                    var sg = (a + b) / 2 + SagRatio_Topo_Edge * vec;
                    // The arc is fitted through its two ends and the pushed midpoint.
                    var arc = new Arc(a.ToPoint3d(), sg.ToPoint3d(), b.ToPoint3d());
                    Arcs.Add(new Tuple<Arc, Color, int>(arc, col, thickness));
                    BBox.Union(arc.BoundingBox());
                }
            }
        }
        #region Node and Labels
        public void BuildNode(Node node, bool highlight = false)
        {
            switch (node)
            {
                // A real numeric node is labelled twice, at its form position and at its graph
                // position.
                case RealNumericNode realNode: BuildGenericNode(node.Name, realNode.Coord, highlight); BuildGenericNode(node.Name, realNode.GraphCoord.ToPoint3d(), highlight); break;
                case VirtualNumericNode virtualNode: BuildGenericNode(node.Name, virtualNode.GraphCoord.ToPoint3d(), highlight); break;
                // Node types not listed here get no label.
                case AlphabeticNode alphabeticNode: BuildGenericNode(node.Name, alphabeticNode.Coord, highlight); break;
            }
        }

        public void BuildGenericNode(string name, Point3d pt, bool highlight = false)
        {
            // Highlighting changes only the dot's fill; text and border keep their label colours.
            Color col = highlight ? Highlight_Color : Label_FillColor;

            var txt = new TextDot(name, pt);
            Labels.Add(new Tuple<TextDot, Color, Color, Color>(txt, col, Label_TextColor, Label_BorderColor));
        }

        public void BuildFace(AlphabeticNode node, bool highlight = false)
        {
            // A face with no incident edges gets no label.
            if (node.IncidentEdges.Length != 0)
            {
                var max_edge = node.IncidentEdges[0];
                foreach (var e in node.IncidentEdges)
                if (e.TopoLength >= max_edge.TopoLength) max_edge = e;
                
                // 1. get the edge
                var a = max_edge.Topo_a.GraphCoord;
                var b = max_edge.Topo_b.GraphCoord;
                var vec = max_edge.TopoEdgeSide == Side.Left_Inside ? (b - a).OrthogonalToLeft : (b - a).OrthogonalToRight;
                // mp is the same bulge point BuildEdge uses for this edge's arc, and stepping back
                // half a unit along the normalised perpendicular puts the label just inside the
                // arc.
                var mp = (a + b) / 2 + SagRatio_Topo_Edge * vec;
                // 2. find a point
                var pt = mp - (vec.Normalized * 0.5);

                var col = highlight ? Highlight_Color : Face_Label_FillColor;
                var txt = new TextDot(node.Name, pt.ToPoint3d());
                Labels.Add(new Tuple<TextDot, Color, Color, Color>(txt, col, Label_TextColor, Face_Label_BorderColor));
            }
        }

        public void BuildFaceInForceDiagram(Edge[] edges, string name, bool highlight = false)
        {
            // The face is built from the force-diagram positions of the edges, one straight curve
            // per edge.
            var crvs = new Curve[edges.Length];
            for (var i = 0; i < edges.Length; i++)
            {
                crvs[i] = new LineCurve(edges[i].Force_a.Coord, edges[i].Force_b.Coord);
            }
            // CreateFromLines takes up to 100 sides per face with a 0.01 planarity tolerance, and
            // returns null when the lines do not close a loop; there is no face then.
            var mesh = Mesh.CreateFromLines(crvs, 100, 0.01);
            if (mesh == null) return;
            
            var txt = new TextEntity();
            var pos = edges[0].Force_a.Coord.ToCoord3D();
            txt.Translate(pos.ToVector3d());


            // The colour kept in Faces serves as the shaded material in Draw and as the object
            // colour in Bake.
            var col = highlight ? Highlight_Color : Face_FillColor;
            mesh.VertexColors.Add(col);
            Faces.Add(new Tuple<Mesh, Color>(mesh, col));
        }
        #endregion Node and Labels
        #endregion Low Level
        #endregion Form Side
        #endregion Graphics Builders

        /// <summary>
        /// Appends to whatever is already held, so call Clear first to get a picture of this model
        /// alone.
        /// </summary>
        public void BuildModel(Model model)
        {
            foreach (var bar in model.Bars) BuildBar(bar, false);
            foreach (var force in model.Forces) BuildForce(force, false);
            // The foreach casts each entry to RealNumericNode and throws if one is of another
            // type; each real node gets both its form and its graph label.
            foreach (RealNumericNode node in model.NodesInFormDiagram) BuildNode(node, false);
        }
    }
}
