// Stand-in for RhinoCommon's curves, surfaces and breps (not the real host). Every curve is held as a
// polyline; the planar-region algorithms that src's results rest on compute for real, with polygon
// booleans handed on to Clipper2.
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace Rhino.Runtime
{
    public abstract class CommonObject
    {
        /// <summary>
        /// Every type that does not override this reports valid here, whereas RhinoCommon checks
        /// the object's own data.
        /// </summary>
        public virtual bool IsValid => true;
    }
}

namespace Rhino.Geometry
{
    public enum PointContainment { Unset, Inside, Outside, Coincident }
    public enum RegionContainment { Disjoint, MutualIntersection, AInsideB, BInsideA }
    public enum PointFaceRelation { Exterior, Interior, Boundary }
    public enum CurveSimplifyOptions { All }

    public abstract class GeometryBase : Runtime.CommonObject
    {
        public virtual BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Empty;
        /// <summary>
        /// Brep, Mesh, Hatch, TextDot, TextEntity, Extrusion and BrepFace keep this default, so
        /// here they stay unmoved, report false and have an empty bounding box, whereas RhinoCommon
        /// transforms and bounds them.
        /// </summary>
        public virtual bool Transform(Transform xform) => false;
        public bool Translate(Vector3d translationVector) => Transform(Geometry.Transform.Translation(translationVector));
    }

    public abstract class Curve : GeometryBase
    {
        internal List<Point3d> Points;
        private Interval? domain;
        internal const double Eps = 1e-9;

        protected Curve(IEnumerable<Point3d> points) { Points = points.ToList(); }

        public Interval Domain
        {
            // Without a set domain every curve type here is parameterised by arc length from 0,
            // whereas RhinoCommon's PolylineCurve runs from 0 to its segment count, so parameters
            // here need not match the library's.
            get => domain ?? new Interval(0, GetLength());
            set => domain = value;
        }
        public override bool IsValid => Points.Count >= 2 && GetLength() > 0;
        public bool IsClosed => Points.Count >= 4 && Points[0].DistanceTo(Points[Points.Count - 1]) < Eps;
        public Point3d PointAtStart => Points[0];
        public Point3d PointAtEnd => Points[Points.Count - 1];
        public double GetLength()
        {
            double l = 0;
            for (int i = 1; i < Points.Count; i++) l += Points[i - 1].DistanceTo(Points[i]);
            return l;
        }
        public Point3d PointAtLength(double length)
        {
            double l = 0;
            for (int i = 1; i < Points.Count; i++)
            {
                double s = Points[i - 1].DistanceTo(Points[i]);
                if (l + s >= length && s > 0) return Points[i - 1] + (Points[i] - Points[i - 1]) * ((length - l) / s);
                l += s;
            }
            return length <= 0 ? PointAtStart : PointAtEnd;
        }
        public Point3d PointAtNormalizedLength(double length) => PointAtLength(length * GetLength());
        public Point3d PointAt(double t) => PointAtLength(Domain.NormalizedParameterAt(t) * GetLength());

        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            double best = double.MaxValue, bestLength = 0, l = 0;
            for (int i = 1; i < Points.Count; i++)
            {
                var seg = new Line(Points[i - 1], Points[i]);
                double s = Math.Max(0, Math.Min(1, seg.ClosestParameter(testPoint)));
                double d = seg.PointAt(s).DistanceTo(testPoint);
                if (d < best) { best = d; bestLength = l + s * seg.Length; }
                l += seg.Length;
            }
            t = Domain.ParameterAt(l == 0 ? 0 : bestLength / l);
            return Points.Count > 0;
        }

        internal Plane? FitPlane()
        {
            // Newell's normal of the vertices, about their average.
            if (Points.Count < 3) return null;
            Vector3d n = new Vector3d();
            for (int i = 0; i < Points.Count; i++)
            {
                Point3d a = Points[i], b = Points[(i + 1) % Points.Count];
                n += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (n.Length < Eps) return null;
            Point3d c = new Point3d();
            foreach (var p in Points) c += new Vector3d(p);
            c /= Points.Count;
            Vector3d x = Points.Select(p => p - c).OrderByDescending(v => v.Length).First();
            n.Unitize();
            x = x - n * (x * n);
            return x.Length < Eps ? new Plane(c, n) : new Plane(c, x, Vector3d.CrossProduct(n, x));
        }
        public bool IsPlanar() => IsPlanar(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
        public bool IsPlanar(double tolerance)
        {
            Plane? pl = FitPlane();
            if (pl == null) return true; // collinear points lie in a plane
            return Points.All(p => Math.Abs(pl.Value.DistanceTo(p)) <= tolerance);
        }

        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosed) return PointContainment.Unset;
            var poly = To2D(plane);
            plane.ClosestParameter(testPoint, out double u, out double v);
            for (int i = 1; i < poly.Count; i++)
                if (SegmentDistance(u, v, poly[i - 1], poly[i]) <= tolerance) return PointContainment.Coincident;
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i].y > v) != (poly[j].y > v) && u < (poly[j].x - poly[i].x) * (v - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside ? PointContainment.Inside : PointContainment.Outside;
        }

        private static double SegmentDistance(double u, double v, PointD a, PointD b)
        {
            double dx = b.x - a.x, dy = b.y - a.y, l2 = dx * dx + dy * dy;
            double s = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((u - a.x) * dx + (v - a.y) * dy) / l2));
            double px = a.x + s * dx - u, py = a.y + s * dy - v;
            return Math.Sqrt(px * px + py * py);
        }

        public Curve[] DuplicateSegments()
        {
            var segs = new List<Curve>();
            for (int i = 1; i < Points.Count; i++)
                if (Points[i - 1].DistanceTo(Points[i]) > Eps) segs.Add(new LineCurve(Points[i - 1], Points[i]));
            return segs.ToArray();
        }
        public Curve DuplicateCurve() => new PolylineCurve(Points);
        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline(Points);
            return Points.Count >= 2;
        }
        public bool Reverse() { Points.Reverse(); return true; }
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Points);
        public override bool Transform(Transform xform)
        {
            Points = Points.Select(p => xform * p).ToList();
            return true;
        }

        /// <summary>Drops repeated and collinear vertices (and, when closed, a collinear seam).</summary>
        public Curve Simplify(CurveSimplifyOptions options, double distanceTolerance, double angleToleranceRadians)
        {
            // The options and the angle tolerance are ignored, and only the distance test is
            // applied; a new curve is always returned even when nothing is removed, whereas
            // RhinoCommon's Simplify returns null when the curve cannot be simplified.
            var pts = new List<Point3d>();
            foreach (var p in Points)
                if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(p) > distanceTolerance) pts.Add(p);
            bool closed = IsClosed;
            if (closed && pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) <= distanceTolerance) pts[pts.Count - 1] = pts[0];
            bool changed = true;
            while (changed && pts.Count > (closed ? 4 : 2))
            {
                changed = false;
                int n = pts.Count;
                for (int i = closed ? 0 : 1; i < n - 1; i++)
                {
                    Point3d prev = i == 0 ? pts[n - 2] : pts[i - 1];
                    if (new Line(prev, pts[i + 1]).ClosestPoint(pts[i], true).DistanceTo(pts[i]) <= distanceTolerance)
                    {
                        pts.RemoveAt(i);
                        if (i == 0) pts[pts.Count - 1] = pts[0];
                        changed = true;
                        break;
                    }
                }
            }
            return new PolylineCurve(pts);
        }

        /// <summary>Splits the curve where it crosses the (extrusion) surface's profile.</summary>
        public Curve[] Split(Surface splittingSurface, double tolerance, double angleToleranceRadians)
        {
            // Only an Extrusion is handled, and the cuts fall where this curve meets the
            // extrusion's profile curve, with Direction ignored; any other surface gives an empty
            // array, unlike RhinoCommon, which splits against the surface itself.
            if (!(splittingSurface is Extrusion ext)) return new Curve[0];
            var cuts = new List<double>();
            foreach (var ev in Intersect.Intersection.CurveCurve(this, ext.Profile, tolerance, tolerance))
                if (!cuts.Any(c => Math.Abs(c - ev.ParameterA) < tolerance)) cuts.Add(ev.ParameterA);
            if (cuts.Count == 0) return new Curve[0];
            cuts.Sort();
            var pieces = new List<Curve>();
            if (IsClosed)
            {
                double l = Domain.Length;
                for (int i = 0; i < cuts.Count; i++)
                {
                    double a = cuts[i], b = i + 1 < cuts.Count ? cuts[i + 1] : cuts[0] + l;
                    pieces.Add(SubCurve(a, b));
                }
            }
            else
            {
                var bounds = new List<double> { Domain.T0 };
                bounds.AddRange(cuts.Where(c => c > Domain.T0 + tolerance && c < Domain.T1 - tolerance));
                bounds.Add(Domain.T1);
                for (int i = 1; i < bounds.Count; i++) pieces.Add(SubCurve(bounds[i - 1], bounds[i]));
            }
            return pieces.Where(c => c.IsValid).ToArray();
        }

        private Curve SubCurve(double t0, double t1)
        {
            // Arc-length positions; on a closed curve t1 may run past the seam.
            double total = GetLength(), s0 = Domain.NormalizedParameterAt(t0) * total, s1 = Domain.NormalizedParameterAt(t1) * total;
            var pts = new List<Point3d> { PointAtLength(s0) };
            double l = 0;
            for (int lap = 0; lap < 2; lap++)
                for (int i = 1; i < Points.Count; i++)
                {
                    l += Points[i - 1].DistanceTo(Points[i]);
                    if (l > s0 && l < s1) pts.Add(Points[i]);
                }
            pts.Add(PointAtLength(s1 > total ? s1 - total : s1));
            return new PolylineCurve(pts);
        }

        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            var open = inputCurves.Where(c => c != null).Select(c => c.Points.ToList()).ToList();
            var result = new List<Curve>();
            while (open.Count > 0)
            {
                var chain = open[0];
                open.RemoveAt(0);
                bool grown = true;
                while (grown && chain[0].DistanceTo(chain[chain.Count - 1]) > joinTolerance)
                {
                    grown = false;
                    for (int i = 0; i < open.Count && !grown; i++)
                    {
                        var o = open[i];
                        if (chain[chain.Count - 1].DistanceTo(o[0]) <= joinTolerance) chain.AddRange(o.Skip(1));
                        else if (chain[chain.Count - 1].DistanceTo(o[o.Count - 1]) <= joinTolerance) chain.AddRange(Enumerable.Reverse(o).Skip(1));
                        else if (chain[0].DistanceTo(o[o.Count - 1]) <= joinTolerance) chain.InsertRange(0, o.Take(o.Count - 1));
                        else if (chain[0].DistanceTo(o[0]) <= joinTolerance) chain.InsertRange(0, Enumerable.Reverse(o).Take(o.Count - 1));
                        else continue;
                        open.RemoveAt(i);
                        grown = true;
                    }
                }
                if (chain.Count > 2 && chain[0].DistanceTo(chain[chain.Count - 1]) <= joinTolerance) chain[chain.Count - 1] = chain[0];
                result.Add(new PolylineCurve(chain));
            }
            return result.ToArray();
        }

        internal PathD To2D(Plane plane)
        {
            var path = new PathD();
            foreach (var p in Points)
            {
                plane.ClosestParameter(p, out double u, out double v);
                path.Add(new PointD(u, v));
            }
            return path;
        }

        private static Curve[] Boolean(ClipType op, IEnumerable<Curve> a, IEnumerable<Curve> b)
        {
            var all = a.Concat(b).Where(c => c != null).ToList();
            if (all.Count == 0 || all.Any(c => !c.IsClosed)) return new Curve[0];
            Plane? fit = all[0].FitPlane();
            if (fit == null) return new Curve[0];
            Plane plane = fit.Value;
            var subject = new PathsD(a.Select(c => c.To2D(plane)));
            var clip = new PathsD(b.Select(c => c.To2D(plane)));
            PathsD res = Clipper.BooleanOp(op, subject, clip, FillRule.NonZero, 6);
            res = Clipper.SimplifyPaths(res, 1e-6, true);
            return res.Where(path => path.Count >= 3 && Math.Abs(Clipper.Area(path)) > 1e-9)
                .Select(path => (Curve)new PolylineCurve(path.Concat(new[] { path[0] }).Select(q => plane.PointAt(q.x, q.y))))
                .ToArray();
        }
        /// <summary>
        /// The tolerance arguments of all three booleans are ignored here: Clipper works at a fixed
        /// six decimals in the plane fitted to the first curve.
        /// </summary>
        public static Curve[] CreateBooleanUnion(IEnumerable<Curve> curves, double tolerance) => Boolean(ClipType.Union, curves, new Curve[0]);
        public static Curve[] CreateBooleanIntersection(Curve curveA, Curve curveB, double tolerance) => Boolean(ClipType.Intersection, new[] { curveA }, new[] { curveB });
        public static Curve[] CreateBooleanDifference(Curve curveA, Curve curveB, double tolerance) => Boolean(ClipType.Difference, new[] { curveA }, new[] { curveB });

        public static RegionContainment PlanarClosedCurveRelationship(Curve curveA, Curve curveB, Plane testPlane, double tolerance)
        {
            PathD a = curveA.To2D(testPlane), b = curveB.To2D(testPlane);
            double areaA = Math.Abs(Clipper.Area(a)), areaB = Math.Abs(Clipper.Area(b));
            double common = Math.Abs(Clipper.Area(Clipper.Intersect(new PathsD { a }, new PathsD { b }, FillRule.NonZero, 6)));
            double areaTol = tolerance * (curveA.GetLength() + curveB.GetLength());
            if (common <= areaTol) return RegionContainment.Disjoint;
            if (Math.Abs(common - areaB) <= areaTol) return RegionContainment.BInsideA;
            if (Math.Abs(common - areaA) <= areaTol) return RegionContainment.AInsideB;
            return RegionContainment.MutualIntersection;
        }

        public override string ToString() => $"{GetType().Name} ({Points.Count} points)";
    }

    public class LineCurve : Curve
    {
        public LineCurve() : base(new Point3d[0]) { }
        public LineCurve(Point3d from, Point3d to) : base(new[] { from, to }) { }
        public LineCurve(Line line) : this(line.From, line.To) { }
        public Line Line => new Line(PointAtStart, PointAtEnd);
    }

    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points) : base(points) { }
    }

    public class NurbsCurve : Curve
    {
        public NurbsCurve(IEnumerable<Point3d> points) : base(points) { }
    }

    public class PolyCurve : Curve
    {
        public PolyCurve() : base(new Point3d[0]) { }
    }

    public class AreaMassProperties
    {
        public double Area { get; private set; }
        public Point3d Centroid { get; private set; }

        public static AreaMassProperties Compute(Curve closedPlanarCurve)
        {
            if (closedPlanarCurve == null || !closedPlanarCurve.IsClosed) return null;
            Plane? fit = closedPlanarCurve.FitPlane();
            if (fit == null) return null;
            Plane plane = fit.Value;
            PathD p = closedPlanarCurve.To2D(plane);
            double a = 0, cx = 0, cy = 0;
            for (int i = 0; i < p.Count - 1; i++)
            {
                double cross = p[i].x * p[i + 1].y - p[i + 1].x * p[i].y;
                a += cross; cx += (p[i].x + p[i + 1].x) * cross; cy += (p[i].y + p[i + 1].y) * cross;
            }
            a /= 2;
            if (Math.Abs(a) < 1e-12) return null;
            return new AreaMassProperties { Area = Math.Abs(a), Centroid = plane.PointAt(cx / (6 * a), cy / (6 * a)) };
        }
    }

    public abstract class Surface : GeometryBase
    {
        public abstract Interval Domain(int direction);
        public abstract Point3d PointAt(double u, double v);
        public static Surface CreateExtrusion(Curve profile, Vector3d direction) => new Extrusion(profile, direction);
    }

    /// <summary>A profile swept along a vector.</summary>
    public class Extrusion : Surface
    {
        public Curve Profile { get; }
        public Vector3d Direction { get; }
        public Extrusion(Curve profile, Vector3d direction) { Profile = profile; Direction = direction; }
        public override Interval Domain(int direction) => direction == 0 ? Profile.Domain : new Interval(0, 1);
        public override Point3d PointAt(double u, double v) => Profile.PointAt(u) + Direction * v;
    }

    /// <summary>A planar face trimmed by a closed boundary, parameterised by its plane.</summary>
    public class BrepFace : Surface
    {
        private readonly Curve boundary;
        private readonly Plane plane;
        internal BrepFace(Curve boundary, Plane plane) { this.boundary = boundary; this.plane = plane; }
        public override Interval Domain(int direction)
        {
            PathD p = boundary.To2D(plane);
            return direction == 0 ? new Interval(p.Min(q => q.x), p.Max(q => q.x)) : new Interval(p.Min(q => q.y), p.Max(q => q.y));
        }
        public override Point3d PointAt(double u, double v) => plane.PointAt(u, v);
        public PointFaceRelation IsPointOnFace(double u, double v)
        {
            switch (boundary.Contains(PointAt(u, v), plane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
            {
                case PointContainment.Inside: return PointFaceRelation.Interior;
                case PointContainment.Coincident: return PointFaceRelation.Boundary;
                default: return PointFaceRelation.Exterior;
            }
        }
    }

    public class Brep : GeometryBase
    {
        public Collections.BrepFaceList Faces { get; } = new Collections.BrepFaceList();
        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance)
        {
            if (inputLoop == null || !inputLoop.IsClosed || !inputLoop.IsPlanar(tolerance) || inputLoop.FitPlane() == null) return null;
            var brep = new Brep();
            brep.Faces.Add(new BrepFace(inputLoop, inputLoop.FitPlane().Value));
            return new[] { brep };
        }
        // Solids are not rebuilt: these serve only code that nothing calls.
        public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, double tolerance) => new Brep();
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance) => new[] { new Brep() };
        /// <summary>
        /// Returns this same Brep unchanged, whereas RhinoCommon returns a new capped Brep, or null
        /// when it cannot cap it.
        /// </summary>
        public Brep CapPlanarHoles(double tolerance) => this;
    }

    public class Mesh : GeometryBase
    {
        public Collections.MeshVertexColorList VertexColors { get; } = new Collections.MeshVertexColorList();
        /// <summary>
        /// Both factories return an empty mesh whatever their arguments, whereas RhinoCommon builds
        /// the sphere's or the lines' faces.
        /// </summary>
        public static Mesh CreateFromSphere(Sphere sphere, int xCount, int yCount) => new Mesh();
        public static Mesh CreateFromLines(Curve[] lines, int maxFaceValence, double tolerance) => new Mesh();
    }

    public class Hatch : GeometryBase
    {
        private Curve Boundary { get; set; }
        /// <summary>
        /// Pattern index, rotation, scale and tolerance are ignored, and exactly one hatch holding
        /// the given curve itself, not a copy, is returned; RhinoCommon builds the fill and can
        /// return several hatches or none.
        /// </summary>
        public static Hatch[] Create(Curve curve, int hatchPatternIndex, double rotationRadians, double scale, double tolerance) =>
            new[] { new Hatch { Boundary = curve } };
        /// <summary>The hatch's boundary; pattern lines are not rebuilt.</summary>
        public GeometryBase[] Explode() => new GeometryBase[] { Boundary.DuplicateCurve() };
    }

    public class TextDot : GeometryBase
    {
        public string Text { get; set; }
        public Point3d Point { get; set; }
        public TextDot(string text, Point3d location) { Text = text; Point = location; }
    }

    public class TextEntity : GeometryBase
    {
        public string PlainText { get; set; }
        public Plane Plane { get; set; }
        public double TextHeight { get; set; }
        /// <summary>Text outlines are not rebuilt: one line the width of the text stands for it.</summary>
        public Curve[] CreateCurves(DocObjects.DimensionStyle dimstyle, bool allowOpenCurves, double smallCapsScale = 1, double spacing = 0)
        {
            double h = dimstyle?.TextHeight ?? TextHeight;
            return new Curve[] { new LineCurve(Plane.Origin, Plane.PointAt(0.6 * h * (PlainText ?? "").Length, 0)) };
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList : List<BrepFace> { }
    public class MeshVertexColorList : List<System.Drawing.Color> { public new int Add(System.Drawing.Color color) { base.Add(color); return Count - 1; } }
}

namespace Rhino.Geometry.Intersect
{
    public class IntersectionEvent
    {
        public Point3d PointA { get; internal set; }
        public Point3d PointB { get; internal set; }
        public double ParameterA { get; internal set; }
    }

    public class CurveIntersections : List<IntersectionEvent> { }

    public static class Intersection
    {
        /// <summary>
        /// overlapTolerance is ignored here, and an overlap shows as point events at its two ends
        /// (one midpoint when it is shorter than the tolerance) rather than as a single overlap
        /// event as in RhinoCommon.
        /// </summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance) =>
            Intersect(curveA, curveB, false, tolerance);

        /// <summary>The curve against the infinite line through the given one.</summary>
        public static CurveIntersections CurveLine(Curve curve, Line line, double tolerance, double overlapTolerance) =>
            Intersect(curve, new LineCurve(line), true, tolerance);

        private static CurveIntersections Intersect(Curve a, Curve b, bool bInfinite, double tol)
        {
            var result = new CurveIntersections();
            double la = 0;
            for (int i = 1; i < a.Points.Count; i++)
            {
                var sa = new Line(a.Points[i - 1], a.Points[i]);
                double lb = 0;
                for (int j = 1; j < b.Points.Count; j++)
                {
                    var sb = new Line(b.Points[j - 1], b.Points[j]);
                    foreach (var (ta, tb) in SegmentSegment(sa, sb, bInfinite, tol))
                    {
                        var ev = new IntersectionEvent
                        {
                            PointA = sa.PointAt(ta), PointB = sb.PointAt(tb),
                            ParameterA = a.Domain.ParameterAt((la + ta * sa.Length) / a.GetLength()),
                        };
                        if (!result.Any(e => e.PointA.DistanceTo(ev.PointA) <= tol)) result.Add(ev);
                    }
                    lb += sb.Length;
                }
                la += sa.Length;
            }
            return result;
        }

        private static IEnumerable<(double, double)> SegmentSegment(Line a, Line b, bool bInfinite, double tol)
        {
            Vector3d u = a.Direction, v = b.Direction, w = a.From - b.From;
            double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w;
            double den = uu * vv - uv * uv;
            if (uu == 0 || vv == 0) yield break;
            if (den <= 1e-12 * uu * vv)
            {
                // Parallel: the ends of the common stretch, when the lines lie within tolerance.
                if (b.ClosestPoint(a.From, false).DistanceTo(a.From) > tol) yield break;
                double t0 = b.ClosestParameter(a.From), t1 = b.ClosestParameter(a.To);
                double lo = Math.Max(Math.Min(t0, t1), bInfinite ? double.MinValue : 0), hi = Math.Min(Math.Max(t0, t1), bInfinite ? double.MaxValue : 1);
                double slack = tol / Math.Sqrt(vv);
                if (lo > hi + slack) yield break;
                foreach (double tb in hi - lo <= slack ? new[] { (lo + hi) / 2 } : new[] { lo, hi })
                    yield return (Math.Max(0, Math.Min(1, a.ClosestParameter(b.PointAt(tb)))), tb);
                yield break;
            }
            double sa = (uv * vw - vv * uw) / den, sb = (uu * vw - uv * uw) / den;
            double ea = tol / Math.Sqrt(uu), eb = tol / Math.Sqrt(vv);
            if (sa < -ea || sa > 1 + ea || (!bInfinite && (sb < -eb || sb > 1 + eb))) yield break;
            sa = Math.Max(0, Math.Min(1, sa));
            if (!bInfinite) sb = Math.Max(0, Math.Min(1, sb));
            if (a.PointAt(sa).DistanceTo(b.PointAt(sb)) <= tol) yield return (sa, sb);
        }
    }
}
