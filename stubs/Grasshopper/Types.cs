// Stand-in for Grasshopper's data types and trees (not the real host), written from the calls src makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        bool CastTo<T>(out T target);
        object ScriptVariable();
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;
        protected GH_Goo() { }
        protected GH_Goo(T internal_data) { m_value = internal_data; }
        public virtual T Value { get => m_value; set => m_value = value; }
        public abstract bool IsValid { get; }
        public virtual string IsValidWhyNot => IsValid ? "" : "Invalid " + TypeName;
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();
        public abstract override string ToString();
        public virtual object ScriptVariable() => Value;

        public virtual bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (!GH_Convert.TryConvert(source, typeof(T), out object v)) return false;
            Value = (T)v;
            return true;
        }
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (!GH_Convert.TryConvert(Value, typeof(Q), out object v))
            {
                if (typeof(Q) == typeof(GH_ObjectWrapper)) v = new GH_ObjectWrapper(Value);
                else if (typeof(Q) == typeof(IGH_Goo)) v = this;
                else return false;
            }
            target = (Q)v;
            return true;
        }
        bool IGH_Goo.CastTo<Q>(out Q target)
        {
            target = default;
            return CastTo(ref target);
        }
        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;
    }

    public abstract class GH_SimpleGoo<T> : GH_Goo<T>
    {
        protected GH_SimpleGoo() { }
        protected GH_SimpleGoo(T value) : base(value) { }
        public override bool IsValid => Value != null;
        public override string TypeName => GetType().Name.Replace("GH_", "");
        public override string TypeDescription => TypeName;
        public override IGH_Goo Duplicate() => (IGH_Goo)MemberwiseClone();
        public override string ToString() => Value is IFormattable f ? f.ToString(null, System.Globalization.CultureInfo.InvariantCulture) : Value?.ToString() ?? "<null>";
    }

    public class GH_ObjectWrapper : GH_SimpleGoo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object data) : base(data is IGH_Goo g ? g.ScriptVariable() : data) { }
        public override string TypeName => Value?.GetType().Name ?? "null";
        public override bool CastFrom(object source) { Value = source is IGH_Goo g ? g.ScriptVariable() : source; return true; }
    }
    public class GH_Number : GH_SimpleGoo<double> { public GH_Number() { } public GH_Number(double n) : base(n) { } }
    public class GH_Integer : GH_SimpleGoo<int> { public GH_Integer() { } public GH_Integer(int n) : base(n) { } }
    public class GH_Boolean : GH_SimpleGoo<bool> { public GH_Boolean() { } public GH_Boolean(bool b) : base(b) { } }
    public class GH_String : GH_SimpleGoo<string> { public GH_String() { } public GH_String(string s) : base(s) { } }
    public class GH_Point : GH_SimpleGoo<Point3d> { public GH_Point() { } public GH_Point(Point3d p) : base(p) { } }
    public class GH_Vector : GH_SimpleGoo<Vector3d> { public GH_Vector() { } public GH_Vector(Vector3d v) : base(v) { } }
    public class GH_Plane : GH_SimpleGoo<Plane> { public GH_Plane() { } public GH_Plane(Plane p) : base(p) { } }
    public class GH_Line : GH_SimpleGoo<Line> { public GH_Line() { } public GH_Line(Line l) : base(l) { } }
    /// <summary>
    /// Duplicate here copies only the wrapper, so the copy and the original share one Curve object,
    /// whereas Grasshopper's GH_Curve duplicates the curve geometry.
    /// </summary>
    public class GH_Curve : GH_SimpleGoo<Curve> { public GH_Curve() { } public GH_Curve(Curve c) : base(c) { } }
    public class GH_Guid : GH_SimpleGoo<Guid> { public GH_Guid() { } public GH_Guid(Guid g) : base(g) { } }
    public class GH_Matrix : GH_SimpleGoo<Matrix> { public GH_Matrix() { } public GH_Matrix(Matrix m) : base(m) { } }
}

namespace Grasshopper.Kernel.Data
{
    using Grasshopper.Kernel.Types;

    public class GH_Path : IComparable<GH_Path>
    {
        public int[] Indices { get; }
        public GH_Path(params int[] indices) { Indices = indices.ToArray(); }
        public GH_Path(int index) : this(new[] { index }) { }
        public int Length => Indices.Length;
        public GH_Path AppendElement(int element) => new GH_Path(Indices.Concat(new[] { element }).ToArray());
        public GH_Path Increment(int index) => Increment(index, 1);
        public GH_Path Increment(int index, int offset)
        {
            var i = Indices.ToArray();
            i[index] += offset;
            return new GH_Path(i);
        }
        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(Length, other.Length); i++)
                if (Indices[i] != other.Indices[i]) return Indices[i].CompareTo(other.Indices[i]);
            return Length.CompareTo(other.Length);
        }
        public override bool Equals(object obj) => obj is GH_Path p && p.Indices.SequenceEqual(Indices);
        public override int GetHashCode() => Indices.Aggregate(17, (h, i) => h * 31 + i);
        public override string ToString() => "{" + string.Join(";", Indices) + "}";
    }

    public interface IGH_DataTree
    {
        IEnumerable<object> AllData();
    }

    public interface IGH_Structure : IGH_DataTree { }

    public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
    {
        private readonly SortedDictionary<GH_Path, List<T>> branches = new SortedDictionary<GH_Path, List<T>>();
        public GH_Structure() { }
        public GH_Structure(GH_Structure<T> other, bool shallowCopy)
        {
            foreach (var kv in other.branches)
                branches[kv.Key] = kv.Value.Select(x => shallowCopy || x == null ? x : (T)x.Duplicate()).ToList();
        }
        public IList<List<T>> Branches => branches.Values.ToList();
        public List<T> get_DataList(int index) => branches.Values.ElementAt(index);
        public void Append(T data, GH_Path path)
        {
            if (!branches.TryGetValue(path, out var b)) branches[path] = b = new List<T>();
            b.Add(data);
        }
        public IEnumerable<object> AllData() => branches.Values.SelectMany(b => b).Cast<object>();
    }
}

namespace Grasshopper
{
    public class DataTree<T> : IGH_DataTree
    {
        private readonly SortedDictionary<GH_Path, List<T>> branches = new SortedDictionary<GH_Path, List<T>>();
        public IList<List<T>> Branches => branches.Values.ToList();
        public void Add(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AddRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        private List<T> EnsurePath(GH_Path path)
        {
            if (!branches.TryGetValue(path, out var b)) branches[path] = b = new List<T>();
            return b;
        }
        public IEnumerable<object> AllData() => branches.Values.SelectMany(b => b).Cast<object>();
    }

    /// <summary>
    /// ActiveCanvas here is a single canvas created with the class and is never null, whereas in
    /// Grasshopper it is null while no canvas is open.
    /// </summary>
    public static class Instances
    {
        /// <summary>The canvas the host shows; its document is the one the host is working on.</summary>
        public static GUI.Canvas.GH_Canvas ActiveCanvas { get; } = new GUI.Canvas.GH_Canvas();
    }
}
