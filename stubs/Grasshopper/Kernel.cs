// Stand-in for Grasshopper's kernel (not the real host): documents, components, parameters and data
// access, written from the calls src makes. The document solves each object after its sources and
// hands output data on to the wired inputs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_ParamWireDisplay { @default, faint, hidden }
    public enum GH_RuntimeMessageLevel { Remark, Warning, Error }
    public enum GH_ParameterSide { Input }
    public enum GH_GetterResult { cancel, accept }
    public enum GH_Exposure { primary, secondary, tertiary, quarternary, quinary, hidden }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => "";
        public virtual Bitmap Icon => null;
        public virtual string Description => "";
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => "";
        public virtual string AuthorContact => "";
    }

    public interface IGH_InstanceDescription
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid InstanceGuid { get; }
    }

    public class GH_InstanceDescription : IGH_InstanceDescription
    {
        public GH_InstanceDescription() { }
        public GH_InstanceDescription(string name, string nickname, string description, string category, string subcategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subcategory;
        }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid { get; } = Guid.NewGuid();
    }

    public interface IGH_Attributes
    {
        PointF Pivot { get; set; }
        RectangleF Bounds { get; set; }
        bool Selected { get; set; }
        void ExpireLayout();
        void PerformLayout();
        void RenderToCanvas(Grasshopper.GUI.Canvas.GH_Canvas canvas, Grasshopper.GUI.Canvas.GH_CanvasChannel channel);
    }

    public interface IGH_DocumentObject : IGH_InstanceDescription
    {
        IGH_Attributes Attributes { get; set; }
        Guid ComponentGuid { get; }
        GH_Exposure Exposure { get; }
        void CreateAttributes();
        void AddedToDocument(GH_Document document);
        void ExpireSolution(bool recompute);
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        bool Locked { get; set; }
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
        IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
    }

    public interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
    }

    public interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        GH_ParamWireDisplay WireDisplay { get; set; }
        IList<IGH_Param> Sources { get; }
        int SourceCount { get; }
        void AddSource(IGH_Param source);
        /// <summary>The data the last solution left in this parameter, as goo.</summary>
        List<IGH_Goo> VolatileData { get; }
        /// <summary>Fills <see cref="VolatileData"/> from the sources, or from the parameter's own value.</summary>
        void CollectData();
    }

    public interface IGH_PreviewArgs
    {
        Rhino.Display.DisplayPipeline Display { get; }
    }

    /// <summary>What a viewport hands to a preview: its display pipeline.</summary>
    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(Rhino.Display.DisplayPipeline display) { Display = display; }
        public Rhino.Display.DisplayPipeline Display { get; }
    }

    public interface IGH_VariableParameterComponent { }

    public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;
        internal GH_Document document;

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subcategory)
            : base(name, nickname, description, category, subcategory) { }
        protected GH_DocumentObject(IGH_InstanceDescription tag)
            : base(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory) { }

        /// <summary>Created on first use when CreateAttributes has not run, as the canvas does.</summary>
        public IGH_Attributes Attributes
        {
            get { if (m_attributes == null) CreateAttributes(); return m_attributes; }
            set { m_attributes = value; }
        }
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;
        public virtual void CreateAttributes() { m_attributes = new GH_PlainAttributes(this); }
        public virtual void AddedToDocument(GH_Document document) { }
        public virtual void ExpireSolution(bool recompute)
        {
            // In this stub it only asks for a new solution, whereas in Grasshopper expiring an
            // object also clears its data and expires the objects downstream of it.
            if (recompute) document?.NewSolution(false);
        }
        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;
    }

    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<(GH_RuntimeMessageLevel Level, string Text)> messages = new List<(GH_RuntimeMessageLevel, string)>();
        protected GH_ActiveObject(string name, string nickname, string description, string category, string subcategory)
            : base(name, nickname, description, category, subcategory) { }
        protected GH_ActiveObject(IGH_InstanceDescription tag) : base(tag) { }
        public bool Locked { get; set; }
        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => messages.Add((level, text));
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => messages.Where(m => m.Level == level).Select(m => m.Text).ToList();
        internal void ClearRuntimeMessages() => messages.Clear();
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
    {
        protected GH_Param(IGH_InstanceDescription tag) : base(tag) { }
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public GH_ParamWireDisplay WireDisplay { get; set; }
        public IList<IGH_Param> Sources { get; } = new List<IGH_Param>();
        public int SourceCount => Sources.Count;
        public void AddSource(IGH_Param source) { if (!Sources.Contains(source)) Sources.Add(source); }
        public List<IGH_Goo> VolatileData { get; } = new List<IGH_Goo>();
        public override Guid ComponentGuid => GetType().GUID;
        public virtual void CollectData()
        {
            VolatileData.Clear();
            foreach (var s in Sources) VolatileData.AddRange(s.VolatileData.Select(Convert).Where(g => g != null));
        }
        /// <summary>Casts source data to this parameter's type where it is a typed one.</summary>
        protected virtual IGH_Goo Convert(IGH_Goo goo) => goo;
    }

    internal interface IGH_PersistentData { void SetPersistentData(params object[] values); }

    public abstract class GH_PersistentParam<T> : GH_Param<T>, IGH_PersistentData where T : class, IGH_Goo
    {
        protected GH_PersistentParam(IGH_InstanceDescription tag) : base(tag) { }
        public List<T> PersistentData { get; } = new List<T>();
        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            foreach (var v in values) if (Convert(GH_Convert.ToGoo(v)) is T t) PersistentData.Add(t);
        }
        public override void CollectData()
        {
            base.CollectData();
            if (Sources.Count == 0) VolatileData.AddRange(PersistentData);
        }
        protected override IGH_Goo Convert(IGH_Goo goo)
        {
            if (goo == null || goo is T || typeof(T) == typeof(IGH_Goo)) return goo;
            var t = (T)Activator.CreateInstance(typeof(T));
            if (t.CastFrom(goo) || t.CastFrom(goo.ScriptVariable())) return t;
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo.TypeName} to {t.TypeName}");
            return null;
        }
        /// <summary>The persistent data, one chunk an item, as the document saves it.</summary>
        public override bool Write(GH_IWriter writer)
        {
            var data = writer.CreateChunk("PersistentData", 0);
            data.SetInt32("Count", PersistentData.Count);
            for (int i = 0; i < PersistentData.Count; i++) PersistentData[i].Write(data.CreateChunk("Item", i));
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            PersistentData.Clear();
            var data = reader.FindChunk("PersistentData", 0);
            for (int i = 0; data != null && i < data.GetInt32("Count"); i++)
            {
                var item = (T)Activator.CreateInstance(typeof(T));
                item.Read(data.FindChunk("Item", i));
                PersistentData.Add(item);
            }
            return base.Read(reader);
        }
        protected virtual GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;
        protected virtual GH_GetterResult Prompt_Plural(ref List<T> values) => GH_GetterResult.cancel;
    }

    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
        public bool RegisterInputParam(IGH_Param newParam) { Input.Add(newParam); return true; }
        public bool UnregisterInputParameter(IGH_Param param) => Input.Remove(param);
        public void OnParametersChanged() { }
    }

    public abstract class GH_Component : GH_ActiveObject, IGH_Component
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();
        public string Message { get; set; }
        /// <summary>Output indices hidden from the preview.</summary>
        public HashSet<int> HiddenOutputs { get; } = new HashSet<int>();

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void BeforeSolveInstance() { }
        protected virtual void AfterSolveInstance() { }
        public virtual BoundingBox ClippingBox => BoundingBox.Empty;
        public virtual void DrawViewportWires(IGH_PreviewArgs args) { }
        public virtual void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids) { }

        /// <summary>One solution: collects the inputs, solves once with the whole input, as the document asks.</summary>
        internal void ComputeData()
        {
            ClearRuntimeMessages();
            foreach (var p in Params.Input) p.CollectData();
            foreach (var p in Params.Output) p.VolatileData.Clear();
            foreach (var p in Params.Input)
                if (!p.Optional && p.VolatileData.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {p.NickName} failed to collect data");
                    return;
                }
            BeforeSolveInstance();
            // What a component throws becomes its error, and the solution goes on.
            try { SolveInstance(new GH_DataAccess(this)); }
            catch (Exception e) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message); }
            AfterSolveInstance();
        }

        /// <summary>Names a parameter and appends it to the component's inputs or outputs.</summary>
        private static int Register(List<IGH_Param> parameters, IGH_Param p, string name, string nickname, string description, GH_ParamAccess access)
        {
            p.Name = name; p.NickName = nickname; p.Description = description; p.Access = access;
            parameters.Add(p);
            return parameters.Count - 1;
        }

        public class GH_InputParamManager
        {
            private readonly GH_Component owner;
            internal GH_InputParamManager(GH_Component owner) { this.owner = owner; }
            public IGH_Param this[int index] => owner.Params.Input[index];
            private int Add(IGH_Param p, string name, string nickname, string description, GH_ParamAccess access, object def = null)
            {
                if (def != null) ((IGH_PersistentData)p).SetPersistentData(def);
                return Register(owner.Params.Input, p, name, nickname, description, access);
            }
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Boolean(), name, nickname, description, access);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) => Add(new Parameters.Param_Boolean(), name, nickname, description, access, @default);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_GenericObject(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Integer(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) => Add(new Parameters.Param_Integer(), name, nickname, description, access, @default);
            public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Line(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Number(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) => Add(new Parameters.Param_Number(), name, nickname, description, access, @default);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Plane(), name, nickname, description, access);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default) => Add(new Parameters.Param_Plane(), name, nickname, description, access, @default);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Point(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_String(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Vector(), name, nickname, description, access);
        }

        public class GH_OutputParamManager
        {
            private readonly GH_Component owner;
            internal GH_OutputParamManager(GH_Component owner) { this.owner = owner; }
            private int Add(IGH_Param p, string name, string nickname, string description, GH_ParamAccess access) =>
                Register(owner.Params.Output, p, name, nickname, description, access);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Boolean(), name, nickname, description, access);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Curve(), name, nickname, description, access);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_GenericObject(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Integer(), name, nickname, description, access);
            public int AddMatrixParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_GenericObject(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Number(), name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Point(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_String(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Parameters.Param_Vector(), name, nickname, description, access);
            public void HideParameter(int index) => owner.HiddenOutputs.Add(index);
        }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int paramIndex, object data);
        bool SetDataList(int paramIndex, IEnumerable data);
        bool SetDataTree(int paramIndex, IGH_DataTree tree);
    }

    /// <summary>Reads a component's collected inputs and writes its outputs, casting as Grasshopper does.</summary>
    internal class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component owner;
        public GH_DataAccess(GH_Component owner) { this.owner = owner; }

        private bool Cast<T>(IGH_Goo goo, out T value)
        {
            value = default;
            if (goo == null) return false;
            if (goo is T direct) { value = direct; return true; }
            if (goo.CastTo(out value)) return true;
            owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo.TypeName} to {typeof(T).Name}");
            return false;
        }
        private List<IGH_Goo> Input(int index) =>
            index >= 0 && index < owner.Params.Input.Count ? owner.Params.Input[index].VolatileData : new List<IGH_Goo>();
        public bool GetData<T>(int index, ref T destination)
        {
            var data = Input(index);
            // This stub reads only the first item of the input, whereas Grasshopper calls
            // SolveInstance once per item and hands each item in turn.
            if (data.Count == 0 || !Cast(data[0], out T value)) return false;
            destination = value;
            return true;
        }
        public bool GetDataList<T>(int index, List<T> list)
        {
            var data = Input(index);
            foreach (var goo in data) if (Cast(goo, out T value)) list.Add(value);
            return data.Count > 0;
        }
        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            var data = Input(index);
            if (data.Count == 0) return false;
            // This stub puts every item on the single path {0}, so the source's branches are lost;
            // Grasshopper keeps the tree's paths.
            var path = new GH_Path(0);
            foreach (var goo in data) if (Cast(goo, out T value)) tree.Append(value, path);
            return true;
        }
        public bool SetData(int paramIndex, object data)
        {
            var p = owner.Params.Output[paramIndex];
            p.VolatileData.Clear();
            p.VolatileData.Add(GH_Convert.ToGoo(data));
            return true;
        }
        public bool SetDataList(int paramIndex, IEnumerable data)
        {
            var p = owner.Params.Output[paramIndex];
            p.VolatileData.Clear();
            if (data != null) foreach (var d in data) p.VolatileData.Add(GH_Convert.ToGoo(d));
            return true;
        }
        public bool SetDataTree(int paramIndex, IGH_DataTree tree)
        {
            var p = owner.Params.Output[paramIndex];
            p.VolatileData.Clear();
            foreach (var d in tree.AllData()) p.VolatileData.Add(GH_Convert.ToGoo(d));
            return true;
        }
    }

    public class GH_Document
    {
        private readonly List<IGH_DocumentObject> objects = new List<IGH_DocumentObject>();
        private bool solving;
        private bool expired;

        public IList<IGH_DocumentObject> Objects => objects.AsReadOnly();
        public int ObjectCount => objects.Count;

        public bool AddObject(IGH_DocumentObject obj, bool update) => AddObject(obj, update, -1);
        public bool AddObject(IGH_DocumentObject obj, bool update, int index)
        {
            if (obj == null || objects.Contains(obj)) return false;
            if (index < 0 || index > objects.Count) objects.Add(obj); else objects.Insert(index, obj);
            if (obj is GH_DocumentObject d) d.document = this;
            obj.AddedToDocument(this);
            return true;
        }

        private IEnumerable<IGH_Param> Inputs(IGH_DocumentObject o) =>
            o is IGH_Component c ? c.Params.Input : o is IGH_Param p ? new[] { p } : Enumerable.Empty<IGH_Param>();

        private IGH_DocumentObject Owner(IGH_Param p) =>
            objects.FirstOrDefault(o => o == p || (o is IGH_Component c && c.Params.Output.Contains(p)));

        /// <summary>Solves every object after the objects that feed it.</summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (solving) { expired = true; return; }
            solving = true;
            try
            {
                for (int round = 0; round < 10; round++)
                {
                    expired = false;
                    var done = new HashSet<IGH_DocumentObject>();
                    foreach (var o in objects.ToList()) Solve(o, done, new HashSet<IGH_DocumentObject>());
                    if (!expired) break;
                }
            }
            finally { solving = false; }
        }

        private void Solve(IGH_DocumentObject o, HashSet<IGH_DocumentObject> done, HashSet<IGH_DocumentObject> visiting)
        {
            if (done.Contains(o) || !visiting.Add(o)) return;
            foreach (var input in Inputs(o).ToList())
                foreach (var source in input.Sources.ToList())
                {
                    var owner = Owner(source);
                    if (owner != null) Solve(owner, done, visiting);
                }
            if (o is GH_Component c) c.ComputeData();
            else if (o is IGH_Param p) { (p as GH_ActiveObject)?.ClearRuntimeMessages(); p.CollectData(); }
            done.Add(o);
        }
    }

    public static class GH_Convert
    {
        /// <summary>Wraps a value in the goo Grasshopper uses for its type.</summary>
        public static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo goo: return goo;
                case double d: return new GH_Number(d);
                case int i: return new GH_Integer(i);
                case bool b: return new GH_Boolean(b);
                case string s: return new GH_String(s);
                case Point3d pt: return new GH_Point(pt);
                case Vector3d v: return new GH_Vector(v);
                case Plane pl: return new GH_Plane(pl);
                case Line l: return new GH_Line(l);
                case Curve crv: return new GH_Curve(crv);
                case Guid g: return new GH_Guid(g);
                case Matrix m: return new GH_Matrix(m);
                default: return new GH_ObjectWrapper(data);
            }
        }

        public static Rectangle ToRectangle(RectangleF rec) =>
            new Rectangle((int)Math.Round(rec.X), (int)Math.Round(rec.Y), (int)Math.Round(rec.Width), (int)Math.Round(rec.Height));

        /// <summary>Curves as their type name and vertices.</summary>
        public static byte[] CommonObjectToByteArray<T>(T data) where T : Rhino.Runtime.CommonObject
        {
            // This stub writes only curves that convert to polylines and gives null for anything
            // else, whereas Grasshopper serialises any Rhino common object through Rhino's own
            // archive format.
            if (!(data is Curve crv) || !crv.TryGetPolyline(out Polyline pl)) return null;
            using (var ms = new System.IO.MemoryStream())
            using (var w = new System.IO.BinaryWriter(ms))
            {
                w.Write(crv is LineCurve);
                w.Write(pl.Count);
                foreach (var p in pl) { w.Write(p.X); w.Write(p.Y); w.Write(p.Z); }
                return ms.ToArray();
            }
        }

        public static T ByteArrayToCommonObject<T>(byte[] data) where T : Rhino.Runtime.CommonObject
        {
            if (data == null) return null;
            using (var r = new System.IO.BinaryReader(new System.IO.MemoryStream(data)))
            {
                bool line = r.ReadBoolean();
                var pts = new Point3d[r.ReadInt32()];
                for (int i = 0; i < pts.Length; i++) pts[i] = new Point3d(r.ReadDouble(), r.ReadDouble(), r.ReadDouble());
                Curve c = line ? new LineCurve(pts[0], pts[1]) : new PolylineCurve(pts);
                return c as T;
            }
        }

        /// <summary>Grasshopper's conversions between the primitive and geometric types.</summary>
        internal static bool TryConvert(object value, Type target, out object result)
        {
            result = null;
            if (value == null) return false;
            Type t = Nullable.GetUnderlyingType(target) ?? target;
            if (t.IsInstanceOfType(value)) { result = value; return true; }
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            switch (value)
            {
                case double d when t == typeof(int): result = (int)Math.Round(d); return true;
                case double d when t == typeof(bool): result = d != 0; return true;
                case double d when t == typeof(string): result = d.ToString(inv); return true;
                case int i when t == typeof(double): result = (double)i; return true;
                case int i when t == typeof(bool): result = i != 0; return true;
                case int i when t == typeof(string): result = i.ToString(inv); return true;
                case bool b when t == typeof(int): result = b ? 1 : 0; return true;
                case bool b when t == typeof(double): result = b ? 1.0 : 0.0; return true;
                case bool b when t == typeof(string): result = b ? "True" : "False"; return true;
                case string s when t == typeof(double) && double.TryParse(s, System.Globalization.NumberStyles.Float, inv, out double sd): result = sd; return true;
                case string s when t == typeof(int) && double.TryParse(s, System.Globalization.NumberStyles.Float, inv, out double si): result = (int)Math.Round(si); return true;
                case string s when t == typeof(bool) && bool.TryParse(s, out bool sb): result = sb; return true;
                case Point3d p when t == typeof(Vector3d): result = new Vector3d(p); return true;
                case Point3d p when t == typeof(string): result = p.ToString(); return true;
                case Vector3d v when t == typeof(Point3d): result = new Point3d(v.X, v.Y, v.Z); return true;
                case Line l when t == typeof(Curve) || t == typeof(LineCurve): result = new LineCurve(l); return true;
                case LineCurve lc when t == typeof(Line): result = lc.Line; return true;
                case Circle c when t == typeof(Curve): result = c.ToNurbsCurve(); return true;
                case Polyline pl when t == typeof(Curve): result = pl.ToNurbsCurve(); return true;
            }
            return false;
        }
    }

    /// <summary>Attributes for objects that have no attributes of their own.</summary>
    internal class GH_PlainAttributes : GH_Attributes<IGH_DocumentObject>
    {
        public GH_PlainAttributes(IGH_DocumentObject owner) : base(owner) { }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public Param_GenericObject() : base(new GH_InstanceDescription()) { }
    }
    public class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
        public Param_Boolean() : base(new GH_InstanceDescription()) { }
    }
    public class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        public Param_Integer() : base(new GH_InstanceDescription()) { }
    }
    public class Param_Number : GH_PersistentParam<GH_Number>
    {
        public Param_Number() : base(new GH_InstanceDescription()) { }
    }
    public class Param_String : GH_PersistentParam<GH_String>
    {
        public Param_String() : base(new GH_InstanceDescription()) { }
    }
    public class Param_Point : GH_PersistentParam<GH_Point>
    {
        public Param_Point() : base(new GH_InstanceDescription()) { }
    }
    public class Param_Vector : GH_PersistentParam<GH_Vector>
    {
        public Param_Vector() : base(new GH_InstanceDescription()) { }
    }
    public class Param_Line : GH_PersistentParam<GH_Line>
    {
        public Param_Line() : base(new GH_InstanceDescription()) { }
    }
    public class Param_Curve : GH_PersistentParam<GH_Curve>
    {
        public Param_Curve() : base(new GH_InstanceDescription()) { }
    }
    public class Param_Plane : GH_PersistentParam<GH_Plane>
    {
        public Param_Plane() : base(new GH_InstanceDescription()) { }
    }
}
