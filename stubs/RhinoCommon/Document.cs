// Stand-in for Rhino's document, display and command line (not the real host). Nothing renders and no
// file is written: the document keeps what was added, the pipeline keeps what it was asked to draw,
// and RhinoApp keeps the commands it was asked to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public class RhinoDoc
    {
        private static RhinoDoc active;
        /// <summary>The one document of this stand-in, created on first use.</summary>
        public static RhinoDoc ActiveDoc => active ?? (active = new RhinoDoc());
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public ObjectTable Objects { get; } = new ObjectTable();
        public LayerTable Layers { get; } = new LayerTable();
        public HatchPatternTable HatchPatterns { get; } = new HatchPatternTable();
        public ViewTable Views { get; } = new ViewTable();
    }

    public static class RhinoApp
    {
        /// <summary>Every script run, in order.</summary>
        public static List<string> Scripts { get; } = new List<string>();
        /// <summary>
        /// Nothing is run here, unlike Rhino, which executes the command macro: the script is only
        /// recorded, and true comes back whatever the script holds.
        /// </summary>
        public static bool RunScript(string script, bool echo)
        {
            Scripts.Add(script);
            return true;
        }
    }
}

namespace Rhino.DocObjects
{
    public enum ObjectColorSource { ColorFromObject }
    public enum ObjectDecoration { None, EndArrowhead }

    public class ObjectAttributes
    {
        public int LayerIndex { get; set; }
        public string Name { get; set; }
        public Color ObjectColor { get; set; }
        public ObjectColorSource ColorSource { get; set; }
        public ObjectDecoration ObjectDecoration { get; set; }
        internal ObjectAttributes Duplicate() => (ObjectAttributes)MemberwiseClone();
    }

    public class RhinoObject
    {
        public Guid Id { get; } = Guid.NewGuid();
        public object Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; internal set; }
        public bool IsSelected { get; private set; }
        public int Select(bool on) { IsSelected = on; return on ? 1 : 0; }
    }

    public class Layer
    {
        public Guid Id { get; } = Guid.NewGuid();
        public Guid ParentLayerId { get; set; }
        public bool IsLocked { get; set; }
        public int Index { get; internal set; }
        public string Name { get; set; }
        public Color Color { get; set; }
    }

    public class Font
    {
        public enum FontWeight { Light }
        public enum FontStyle { Unset, Italic }
        /// <summary>
        /// The stub drops every argument and keeps nothing, unlike RhinoCommon, where the font
        /// carries the family, weight and style it was given.
        /// </summary>
        public Font(string familyName, FontWeight weight, FontStyle style, bool underlined, bool strikethrough) { }
    }

    public class DimensionStyle
    {
        public Font Font { get; set; }
        public double TextHeight { get; set; } = 1;
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        private readonly List<RhinoObject> objects = new List<RhinoObject>();
        private Guid Add(object geometry, ObjectAttributes attributes)
        {
            var obj = new RhinoObject { Geometry = geometry, Attributes = attributes?.Duplicate() ?? new ObjectAttributes() };
            objects.Add(obj);
            return obj.Id;
        }
        public Guid AddCircle(Circle circle, ObjectAttributes attributes) => Add(circle, attributes);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
        public Guid AddLine(Point3d from, Point3d to, ObjectAttributes attributes) => Add(new Line(from, to), attributes);
        public Guid AddLine(Line line, ObjectAttributes attributes) => Add(line, attributes);
        public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes) => Add(new Polyline(points), attributes);
        public Guid AddTextDot(TextDot dot, ObjectAttributes attributes) => Add(dot, attributes);
        public Guid AddArc(Arc arc, ObjectAttributes attributes) => Add(arc, attributes);
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);
        public RhinoObject[] FindByLayer(Layer layer) => objects.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
        /// <summary>
        /// quiet and ignoreModes are ignored here, so an object is removed even when it is locked
        /// or hidden; in Rhino, ignoreModes must be true for those to be deleted.
        /// </summary>
        public bool Delete(RhinoObject obj, bool quiet, bool ignoreModes) => objects.Remove(obj);
        public IEnumerator<RhinoObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LayerTable : IEnumerable<Layer>
    {
        private readonly List<Layer> layers = new List<Layer>();
        public LayerTable() { Add("Default", Color.Black); }
        public int CurrentLayerIndex { get; private set; }
        public Layer FindName(string layerName) => layers.FirstOrDefault(l => l.Name == layerName);
        public int Add(string layerName, Color layerColor)
        {
            if (FindName(layerName) != null) return -1;
            layers.Add(new Layer { Name = layerName, Color = layerColor, Index = layers.Count == 0 ? 0 : layers.Max(l => l.Index) + 1 });
            return layers[layers.Count - 1].Index;
        }
        public bool Delete(Layer item) => item.Index != CurrentLayerIndex && layers.Remove(item);
        public bool SetCurrentLayerIndex(int layerIndex, bool quiet)
        {
            if (layers.All(l => l.Index != layerIndex)) return false;
            CurrentLayerIndex = layerIndex;
            return true;
        }
        public IEnumerator<Layer> GetEnumerator() => layers.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class HatchPatternTable
    {
        private readonly List<string> names = new List<string> { "Hatch1" };
        /// <summary>
        /// Only one pattern name exists in this stub, and ignoreDeleted is ignored; as in Rhino, a
        /// name that is not found gives -1, which here comes from IndexOf.
        /// </summary>
        public int Find(string name, bool ignoreDeleted) => names.IndexOf(name);
    }

    public class ViewTable
    {
        public RhinoView ActiveView { get; } = new RhinoView();
    }
}

namespace Rhino.Display
{
    public enum DepthMode { AlwaysInFront, AlwaysInBack }

    public class RhinoView
    {
        public RhinoViewport ActiveViewport { get; } = new RhinoViewport();
        public int RedrawCount { get; private set; }
        /// <summary>
        /// Nothing is repainted, unlike Rhino: each call only increments RedrawCount.
        /// </summary>
        public void Redraw() => RedrawCount++;
    }

    public class RhinoViewport
    {
        /// <summary>A top view: the camera looks down −Z.</summary>
        public Vector3d CameraDirection => new Vector3d(0, 0, -1);
    }

    public class DisplayMaterial
    {
        public DisplayMaterial() { }
        public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }
        public Color Diffuse { get; set; }
    }

    public class DisplayPipeline
    {
        /// <summary>Every draw call, in order: the method's name and what it was given.</summary>
        public List<(string Call, object[] Args)> Drawn { get; } = new List<(string, object[])>();
        public DepthMode DepthMode { get; set; }
        private void Keep(string call, params object[] args) => Drawn.Add((call, args));
        public void DrawArc(Arc arc, Color color, int thickness) => Keep(nameof(DrawArc), arc, color, thickness);
        public void DrawArrowHead(Point3d tip, Vector3d direction, Color color, double screenSize, double worldSize) => Keep(nameof(DrawArrowHead), tip, direction, color, screenSize, worldSize);
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) => Keep(nameof(DrawBrepShaded), brep, material);
        public void DrawCircle(Circle circle, Color color, int thickness) => Keep(nameof(DrawCircle), circle, color, thickness);
        public void DrawCurve(Curve curve, Color color, int thickness) => Keep(nameof(DrawCurve), curve, color, thickness);
        public void DrawDot(TextDot dot, Color fillColor, Color textColor, Color borderColor) => Keep(nameof(DrawDot), dot, fillColor, textColor, borderColor);
        public void DrawLine(Line line, Color color, int thickness) => Keep(nameof(DrawLine), line, color, thickness);
        public void DrawMeshFalseColors(Mesh mesh) => Keep(nameof(DrawMeshFalseColors), mesh);
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Keep(nameof(DrawMeshShaded), mesh, material);
    }
}

// Namespaces src imports without using a member.
namespace Rhino.FileIO { internal static class NamespacePlaceholder { } }
namespace Rhino.Collections { internal static class NamespacePlaceholder { } }
namespace Rhino.UI { internal static class NamespacePlaceholder { } }
