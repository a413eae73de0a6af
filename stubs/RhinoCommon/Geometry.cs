// Stand-in for RhinoCommon's Rhino.Geometry value types (not the real host): written from the calls
// src makes, with real arithmetic so that the results computed from it are right.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public struct Point3d : IEquatable<Point3d>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d other) => (this - other).Length;
        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator /(Point3d p, double t) => new Point3d(p.X / t, p.Y / t, p.Z / t);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public bool Equals(Point3d other) => this == other;
        public override bool Equals(object obj) => obj is Point3d p && this == p;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Vector3d : IEquatable<Vector3d>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(Point3d p) : this(p.X, p.Y, p.Z) { }
        public Vector3d(Vector3d v) : this(v.X, v.Y, v.Z) { }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool Unitize()
        {
            double l = Length;
            if (l <= 0) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }
        public bool Rotate(double angleRadians, Vector3d axis)
        {
            if (!axis.Unitize()) return false;
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians);
            Vector3d v = this;
            Vector3d r = v * c + CrossProduct(axis, v) * s + axis * ((axis * v) * (1 - c));
            X = r.X; Y = r.Y; Z = r.Z;
            return true;
        }
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            if (!a.Unitize() || !b.Unitize()) return double.NaN;
            return Math.Acos(Math.Max(-1, Math.Min(1, a * b)));
        }
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
        public static Vector3d operator *(Vector3d v, double t) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
        public static Vector3d operator *(double t, Vector3d v) => v * t;
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
        public bool Equals(Vector3d other) => this == other;
        public override bool Equals(object obj) => obj is Vector3d v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");

        internal Vector3d Perpendicular()
        {
            // Any unit vector at right angles to this one.
            Vector3d p = Math.Abs(X) <= Math.Abs(Y) && Math.Abs(X) <= Math.Abs(Z) ? new Vector3d(0, -Z, Y)
                : Math.Abs(Y) <= Math.Abs(Z) ? new Vector3d(-Z, 0, X) : new Vector3d(-Y, X, 0);
            p.Unitize();
            return p;
        }
    }

    public struct Interval
    {
        public double T0 { get; set; }
        public double T1 { get; set; }
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public double Length => T1 - T0;
        public double ParameterAt(double normalizedParameter) => T0 + normalizedParameter * (T1 - T0);
        public double NormalizedParameterAt(double t) => T1 == T0 ? 0 : (t - T0) / (T1 - T0);
        public override string ToString() => FormattableString.Invariant($"{T0},{T1}");
    }

    public struct Plane
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public Vector3d Normal => ZAxis;

        public Plane(Point3d origin, Vector3d normal)
        {
            normal.Unitize();
            Vector3d x = normal.Perpendicular();
            Origin = origin; XAxis = x; YAxis = Vector3d.CrossProduct(normal, x); ZAxis = normal;
        }

        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            xDirection.Unitize();
            Vector3d z = Vector3d.CrossProduct(xDirection, yDirection);
            z.Unitize();
            Origin = origin; XAxis = xDirection; YAxis = Vector3d.CrossProduct(z, xDirection); ZAxis = z;
        }

        public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin) { }

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
        /// <summary>
        /// Only the unit length of ZAxis and XAxis is checked here; RhinoCommon also requires a
        /// finite origin and orthogonal axes, so a skewed frame that Rhino rejects passes in this
        /// stub.
        /// </summary>
        public bool IsValid => Math.Abs(ZAxis.Length - 1) < 1e-9 && Math.Abs(XAxis.Length - 1) < 1e-9;

        public double DistanceTo(Point3d p) => (p - Origin) * ZAxis;
        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;
        public bool ClosestParameter(Point3d p, out double s, out double t)
        {
            Vector3d d = p - Origin;
            s = d * XAxis; t = d * YAxis;
            return IsValid;
        }
        public bool Flip()
        {
            Vector3d x = XAxis;
            XAxis = YAxis; YAxis = x; ZAxis = -ZAxis;
            return true;
        }
        public override string ToString() => $"Origin={Origin} XAxis={XAxis}, YAxis={YAxis}, ZAxis={ZAxis}";
    }

    public struct Line
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d start, Vector3d span) { From = start; To = start + span; }
        public Vector3d Direction => To - From;
        public double Length => From.DistanceTo(To);
        public BoundingBox BoundingBox => new BoundingBox(new[] { From, To });
        public Point3d PointAt(double t) => From + Direction * t;
        public double ClosestParameter(Point3d p)
        {
            Vector3d d = Direction;
            double l2 = d * d;
            return l2 == 0 ? 0 : ((p - From) * d) / l2;
        }
        public Point3d ClosestPoint(Point3d p, bool limitToFiniteSegment)
        {
            double t = ClosestParameter(p);
            if (limitToFiniteSegment) t = Math.Max(0, Math.Min(1, t));
            return PointAt(t);
        }
        public override string ToString() => $"{From},{To}";
    }

    public struct BoundingBox
    {
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public BoundingBox(IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            if (list.Count == 0) { this = Empty; return; }
            Min = new Point3d(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z));
            Max = new Point3d(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z));
        }
        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 1, 1), new Point3d(-1, -1, -1));
        public bool IsValid => Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d[] GetCorners()
        {
            Point3d a = Min, b = Max;
            return new[]
            {
                new Point3d(a.X, a.Y, a.Z), new Point3d(b.X, a.Y, a.Z), new Point3d(b.X, b.Y, a.Z), new Point3d(a.X, b.Y, a.Z),
                new Point3d(a.X, a.Y, b.Z), new Point3d(b.X, a.Y, b.Z), new Point3d(b.X, b.Y, b.Z), new Point3d(a.X, b.Y, b.Z),
            };
        }
        public void Union(BoundingBox other) => this = Union(this, other);
        public static BoundingBox Union(BoundingBox a, BoundingBox b)
        {
            if (!a.IsValid) return b;
            if (!b.IsValid) return a;
            return new BoundingBox(new[] { a.Min, a.Max, b.Min, b.Max });
        }
        public override string ToString() => $"{Min} - {Max}";
    }

    public class Matrix
    {
        private readonly double[,] values;
        public Matrix(int rowCount, int columnCount) { values = new double[rowCount, columnCount]; }
        public int RowCount => values.GetLength(0);
        public int ColumnCount => values.GetLength(1);
        public double this[int row, int column] { get => values[row, column]; set => values[row, column] = value; }
        public void Zero() => Array.Clear(values, 0, values.Length);
        /// <summary>One line of values per row.</summary>
        public override string ToString() => string.Join(Environment.NewLine,
            Enumerable.Range(0, RowCount).Select(r => string.Join(" ", Enumerable.Range(0, ColumnCount).Select(c => values[r, c].ToString(System.Globalization.CultureInfo.InvariantCulture)))));
    }

    public struct Transform
    {
        // Row-major 4x4 affine matrix.
        private double[] m;
        public static Transform Mirror(Plane mirrorPlane)
        {
            Vector3d n = mirrorPlane.ZAxis;
            Point3d o = mirrorPlane.Origin;
            double d = new Vector3d(o) * n;
            var t = new Transform { m = new double[16] };
            double[] nn = { n.X, n.Y, n.Z };
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++) t.m[i * 4 + j] = (i == j ? 1 : 0) - 2 * nn[i] * nn[j];
                t.m[i * 4 + 3] = 2 * d * nn[i];
            }
            t.m[15] = 1;
            return t;
        }
        public static Transform Translation(Vector3d v)
        {
            var t = new Transform { m = new double[16] };
            t.m[0] = t.m[5] = t.m[10] = t.m[15] = 1;
            t.m[3] = v.X; t.m[7] = v.Y; t.m[11] = v.Z;
            return t;
        }
        public static Point3d operator *(Transform t, Point3d p) => new Point3d(
            t.m[0] * p.X + t.m[1] * p.Y + t.m[2] * p.Z + t.m[3],
            t.m[4] * p.X + t.m[5] * p.Y + t.m[6] * p.Z + t.m[7],
            t.m[8] * p.X + t.m[9] * p.Y + t.m[10] * p.Z + t.m[11]);
    }

    public struct Circle
    {
        public Plane Plane { get; set; }
        public double Radius { get; set; }
        public Circle(Plane plane, double radius) { Plane = plane; Radius = radius; }
        public Circle(Plane plane, Point3d center, double radius) { plane.Origin = center; Plane = plane; Radius = radius; }
        public Circle(Point3d center, double radius) : this(new Plane(center, Vector3d.ZAxis), radius) { }
        public Point3d PointAt(double t) => Plane.PointAt(Radius * Math.Cos(t), Radius * Math.Sin(t));
        /// <summary>A closed polygon of 128 sides, fine enough for the region booleans.</summary>
        public NurbsCurve ToNurbsCurve()
        {
            // RhinoCommon returns an exact rational circle, but this gives an approximation; i %
            // 128 makes the 129th point repeat the first, so the polygon closes.
            var c = this;
            return new NurbsCurve(Enumerable.Range(0, 129).Select(i => c.PointAt(2 * Math.PI * (i % 128) / 128)));
        }
    }

    public struct Arc
    {
        public Point3d StartPoint { get; }
        public Point3d MidPoint { get; }
        public Point3d EndPoint { get; }
        public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint)
        {
            StartPoint = startPoint; MidPoint = pointOnInterior; EndPoint = endPoint;
        }
        /// <summary>
        /// This box bounds only the three stored points, unlike RhinoCommon, which bounds the whole
        /// arc. For a unit arc from 0° through 135° to 270°, the points (1,0), (-0.707,0.707) and
        /// (0,-1) give x from -0.707 to 1 and y from -1 to 0.707. The real arc reaches (-1,0) and
        /// (0,1), so its true box spans -1 to 1 on both axes.
        /// </summary>
        public BoundingBox BoundingBox() => new BoundingBox(new[] { StartPoint, MidPoint, EndPoint });
    }

    public struct Sphere
    {
        /// <summary>
        /// The centre and radius are dropped and the struct holds nothing, unlike RhinoCommon's
        /// Sphere, which keeps its plane and radius.
        /// </summary>
        public Sphere(Point3d center, double radius) { }
    }

    public struct Rectangle3d
    {
        /// <summary>
        /// The plane and both corners are dropped here; RhinoCommon keeps the plane and the X and Y
        /// intervals that span the corners.
        /// </summary>
        public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB) { }
    }

    public class Polyline : List<Point3d>
    {
        public Polyline() { }
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }
        public NurbsCurve ToNurbsCurve() => new NurbsCurve(this);
    }
}
