/*
 * Vector, point, plane and region geometry on RhinoCommon types, with distance tests made against
 * one Tolerance read from the active Rhino document. Small vector helpers (cross and dot products,
 * projection, angle) feed the closest-point queries, which feed the true/false tests, which in
 * turn drive region grouping, region differencing and the intersection routines. Segment and line
 * intersections share one pattern: collect hit points, sort them by parameter along the line, and
 * classify each gap between neighbours by testing its midpoint. The Domain routines apply the same
 * tests to each category of points, segments and flat regions. The convex hull runs as a fixed
 * in-place pipeline: lowest point, then angle sort, then Graham scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using static Libra.GH_Integration.GH_Converter;
using static Libra.Core.AlgebraRoutines;

namespace Libra
{
    namespace Core
    {
        #region static
        /// <summary>
        /// Static helper class whose members are mostly extension methods, so callers can write
        /// pts.AreaPolygon() or region.PlaneFromRegion().
        /// </summary>
        static class CompGeometry
        {
            /// <summary>
            /// Read once, when the class is first used, from the document active at that moment.
            /// Most distance, angle and parameter checks in the class share this value, so later
            /// changes to the document's tolerance are not picked up.
            /// </summary>
            internal static readonly double Tolerance = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance; 

            #region lin_alg

            /// <summary>
            /// Unitizes both parameters, which are struct copies, so the caller's vectors stay
            /// unchanged. It then compares the unit vectors component by component through the
            /// Equals extension below. So (2,0,0) and (5,0,0) count as directed alike, while
            /// (2,0,0) and (-1,0,0) do not.
            /// </summary>
            internal static bool IsDirectedLike(this Vector3d vec1, Vector3d vec2)
            {
                vec1.Unitize();
                vec2.Unitize();
                return Equals(vec1, vec2);
            }

            /// <summary>
            /// Takes three points as raw coordinates and returns AB × BC, the triangle ABC's normal
            /// scaled by twice its area. For A(0,0,0), B(1,0,0), C(1,1,0) it gives AB=(1,0,0),
            /// BC=(0,1,0) and the result (0,0,1).
            /// </summary>
            internal static Vector3d VecCrossProd(double Ax, double Ay, double Az, double Bx, double By, double Bz, double Cx, double Cy, double Cz)
            {
                Vector3d AB = new Vector3d(Bx - Ax, By - Ay, Bz - Az);
                Vector3d BC = new Vector3d(Cx - Bx, Cy - By, Cz - Bz);
                return new Vector3d(AB.Y * BC.Z - AB.Z * BC.Y, AB.Z * BC.X - AB.X * BC.Z, AB.X * BC.Y - AB.Y * BC.X);
            }

            /// <summary>
            /// Right-handed cross product vec1 × vec2; swapping the arguments flips the sign, which
            /// IsConvex depends on when it compares successive turns.
            /// </summary>
            internal static Vector3d VecCrossProd(Vector3d vec1, Vector3d vec2)
            {
                return new Vector3d(vec1.Y * vec2.Z - vec1.Z * vec2.Y, vec1.Z * vec2.X - vec1.X * vec2.Z, vec1.X * vec2.Y - vec1.Y * vec2.X);
            }

            internal static double VecDotProd(Vector3d vec1, Vector3d vec2)
            {
                return vec1.X * vec2.X + vec1.Y * vec2.Y + vec1.Z * vec2.Z;
            }
            /// <summary>
            /// Vector projection of u onto v, (u·v / |v|²)·v. For u=(2,3,0) and v=(4,0,0) the
            /// coefficient is 8/16 = 0.5 and the result is (2,0,0). ClosestPtOnLine uses it to drop
            /// a point onto the infinite line.
            /// </summary>
            private static Vector3d VecComponent(Vector3d u, Vector3d v)
            {
                double coefficient = VecDotProd(u, v) / AlgebraRoutines.Pow(v.Length, 2);
                return coefficient * v;
            }

            /// <summary>
            /// Angle between two vectors in radians, from 0 to π, taken from the arccosine of the
            /// dot product divided by both lengths.
            /// </summary>
            internal static double AngleVecDot(Vector3d vec1, Vector3d vec2)
            {
                double cos_phi = VecDotProd(vec1, vec2) / (vec1.Length * vec2.Length);
                // Rounding can push the cosine just outside [-1, 1] for parallel or opposite
                // vectors, where Math.Acos would return NaN. Values above 1 map to 0 and all other
                // out-of-range values map to π. A NaN cosine, as from a zero-length vector, fails
                // both range tests and also ends up as π.
                if (cos_phi >= -1 && cos_phi <= 1) return Math.Acos(cos_phi);
                else
                {
                    if (cos_phi - 1 > 0) return 0;
                    else return Math.PI;
                }                
            }

            /// <summary>
            /// Area as a fan of triangles from the vertex average, starting with the closing edge
            /// last→first. Each triangle's area is half the length of the cross product of its two
            /// centre-to-vertex vectors. Lengths are added without sign, so the sum equals the
            /// polygon's area only when every fan triangle lies inside it, as for a convex polygon.
            /// The unit square (0,0),(1,0),(1,1),(0,1) gives centre (0.5,0.5), four triangles of
            /// 0.25 and area 1.
            /// </summary>
            internal static double AreaPolygon(this Point3d[] pts)
            {
                int num = pts.Length;
                Point3d center = CentroidPts(pts);
                Vector3d vec1 = pts[num - 1] - center, vec2 = pts[0] - center;

                double area = 0.5 * (VecCrossProd(vec1, vec2)).Length;

                // Walks the remaining edges i→i+1, reusing the previous end vector as the new
                // start vector.
                for (int i = 0; i < num - 1; i++)
                {
                    vec1 = vec2;
                    vec2 = pts[i + 1] - center;
                    area += 0.5 * (VecCrossProd(vec1, vec2)).Length;
                }
                return area;
            }

            #endregion

            #region new_vector3d

            /// <summary>
            /// Component-wise near-equality through AlgebraRoutines.AlmostEqual on X, Y and Z.
            /// Being declared in this class, it is the overload IsDirectedLike's unqualified Equals
            /// call binds to, ahead of object.Equals.
            /// </summary>
            internal static bool Equals(this Vector3d vec1, Vector3d vec2)
            {
                return AlgebraRoutines.AlmostEqual(vec1.X, vec2.X)
                    && AlgebraRoutines.AlmostEqual(vec1.Y, vec2.Y)
                    && AlgebraRoutines.AlmostEqual(vec1.Z, vec2.Z);
            }

            #endregion

            #region point

            internal static Point3d MidPt(Point3d pt1, Point3d pt2)
            {
                return new Point3d((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2, (pt1.Z + pt2.Z) / 2);
            }

            /// <summary>
            /// Arithmetic mean of the vertices, not the area centroid of the polygon they bound.
            /// Repeated points pull the result toward them, and an empty array divides 0 by 0,
            /// giving NaN coordinates.
            /// </summary>
            internal static Point3d CentroidPts(this Point3d[] pts)
            {
                int length = pts.Length;
                double avgX = 0, avgY = 0, avgZ = 0;
                foreach (Point3d pt in pts)
                {
                    avgX += pt.X;
                    avgY += pt.Y;
                    avgZ += pt.Z;
                }
                return new Point3d(avgX / length, avgY / length, avgZ / length); 
            }

            /// <summary>
            /// Plane as coefficients [a, b, c, d] of ax + by + cz + d = 0, with the normal as (a,
            /// b, c) and d chosen so the origin satisfies the equation. Origin (0,0,2) with normal
            /// Z gives [0, 0, 1, -2]; MirrorPt reads this layout.
            /// </summary>
            internal static double[] PlaneAsEquation(Plane plane)
            {
                Point3d src = plane.Origin;
                Vector3d normal = plane.Normal;
                return new double[4] { normal.X, normal.Y, normal.Z, - normal.X * src.X - normal.Y * src.Y - normal.Z * src.Z };
            }

            /// <summary>
            /// Reflects a point across the plane [a, b, c, d]. k is the step along (a, b, c) that
            /// lands on the plane, (xl, yl, zl) is that foot point, and the mirror image is 2·foot
            /// − pt. With [0, 0, 1, -2] and pt (1,1,5): k = -3, the foot is (1,1,2) and the result
            /// is (1,1,-1). Because k divides by a²+b²+c², the normal need not be unit length.
            /// </summary>
            internal static Point3d MirrorPt(this Point3d pt, double[] plane_equation)
            {
                double a = plane_equation[0], b = plane_equation[1], c = plane_equation[2], d = plane_equation[3];
                double k = (-a * pt.X - b * pt.Y - c * pt.Z - d) / (a * a + b * b + c * c);
                double xl = a * k + pt.X, yl = b * k + pt.Y, zl = c * k + pt.Z;
                double x_ret = (2 * xl - pt.X), y_ret = (2 * yl - pt.Y), z_ret = (2 * zl - pt.Z);
                return new Point3d(x_ret, y_ret, z_ret);
            }

            /// <summary>
            /// Orthogonal projection onto the plane along its Z axis. After Unitize the denominator
            /// is 1 up to rounding, so dist is the signed distance, positive on the side the normal
            /// points to. Subtracting dist·rayDir moves the point onto the plane.
            /// </summary>
            private static Point3d ClosestPtOnPlane(Point3d pt, Plane plane)
            {
                Point3d orig = plane.Origin;
                Vector3d rayDir = plane.ZAxis;
                rayDir.Unitize();
                // Shortest distance from point to plane along ray
                double D = -(rayDir.X * orig.X + rayDir.Y * orig.Y + rayDir.Z * orig.Z);
                double dist = (rayDir.X * pt.X + rayDir.Y * pt.Y + rayDir.Z * pt.Z + D) /
                (AlgebraRoutines.Pow(rayDir.X, 2) + AlgebraRoutines.Pow(rayDir.Y, 2) + AlgebraRoutines.Pow(rayDir.Z, 2));
                return new Point3d(pt.X - dist * rayDir.X, pt.Y - dist * rayDir.Y, pt.Z - dist * rayDir.Z);
            }

            internal static Point3d ClosestPtOnPtCloud(Point3d pt, Point3d[] pts)
            {
                // Keyed by distance, so the list stays ordered nearest first. When two points are
                // equally far, only the first one met is kept. An empty array leaves the list
                // empty, and Values[0] then throws.
                SortedList<double, Point3d> distance_and_point = new SortedList<double, Point3d>();
                foreach (Point3d iter_pt in pts)
                {
                    double dist = pt.DistanceTo(iter_pt);
                    if (!distance_and_point.ContainsKey(dist)) distance_and_point.Add(dist, iter_pt);
                }
                return distance_and_point.Values[0];
            }

            /// <summary>
            /// Closest point on a finite segment. A point already on the segment is returned as is;
            /// otherwise it is projected onto the infinite line and clamped to an end when the foot
            /// falls outside.
            /// </summary>
            internal static Point3d ClosestPtOnSegment(this Point3d pt, LineCurve segment)
            {
                if (IsPtOnSegment(pt, segment)) return pt;
                else
                {
                    Point3d seg_start = segment.PointAtStart, seg_end = segment.PointAtEnd;
                    Point3d closest_pt_on_line = ClosestPtOnLine(pt, segment);
                    double lng_sqrd = AlgebraRoutines.Pow(seg_start.DistanceTo(seg_end), 2);
                    double len_st_sqrd = AlgebraRoutines.Pow(seg_start.DistanceTo(closest_pt_on_line), 2);
                    double len_nd_sqrd = AlgebraRoutines.Pow(seg_end.DistanceTo(closest_pt_on_line), 2);
                    // The foot lies outside the segment exactly when its squared distance to one
                    // end exceeds the squared length; the nearer end is then returned. For segment
                    // (0,0,0)-(2,0,0) and pt (3,1,0), the foot is (3,0,0): 9 > 4, and since 9 > 1,
                    // the end (2,0,0) is chosen.
                    if (len_st_sqrd > lng_sqrd || len_nd_sqrd > lng_sqrd)
                    {
                        if (len_st_sqrd < len_nd_sqrd) return seg_start;
                        else return seg_end;
                    }
                    else return closest_pt_on_line;
                }                
            }
            
            /// <summary>
            /// Projects onto the infinite line through the curve's ends, so the result may lie
            /// beyond either end; ClosestPtOnSegment does the clamping.
            /// </summary>
            private static Point3d ClosestPtOnLine(this Point3d pt, LineCurve ln)
            {
                Point3d lineStart = ln.PointAtStart;
                Vector3d lineDirection = ln.PointAtEnd - lineStart;

                Vector3d pointOnLine = pt - lineStart;
                Vector3d projection = VecComponent(pointOnLine, lineDirection);
                return lineStart + projection;
            }

            /// <summary>
            /// Builds the region's plane once and returns the point unchanged when it already lies
            /// in the region or on its boundary.
            /// </summary>
            internal static Point3d ClosestPtToRegion(Point3d pt, Curve crv, bool inside = true)
            {
                Plane plane = PlaneFromRegion(crv);
                if (IsPtInsideRegion(pt, crv, plane)) return pt;
                return ClosestPtToRegion(pt, crv, plane, inside);
            }

            /// <summary>
            /// Projects the point onto the region's plane first. With inside true, a projection
            /// that falls in the region or on its boundary is returned. Otherwise, and always when
            /// inside is false, the closest point on the boundary curve is returned, so
            /// inside=false snaps to the outline.
            /// </summary>
            internal static Point3d ClosestPtToRegion(Point3d pt, Curve crv, Plane plane, bool inside = true)
            {
                Point3d pt_on_plane;
                if (IsPtOnPlane(pt, plane)) pt_on_plane = pt;
                else pt_on_plane = ClosestPtOnPlane(pt, plane);
                if (inside && IsPtInsideRegion(pt_on_plane, crv, plane)) return pt_on_plane;
                else
                {
                    _ = crv.ClosestPoint(pt_on_plane, out double crv_param);
                    return crv.PointAt(crv_param);
                }
            }

            #endregion

            #region t_or_f

            /// <summary>
            /// Planarity test of a point set against Tolerance; fewer than four points always count
            /// as planar.
            /// </summary>
            internal static bool IsPlanar(this Point3d[] pts)
            {
                double tol_sqrd = AlgebraRoutines.Pow(Tolerance, 2);
                int num = pts.Length;
                if (num < 4) return true;
                else if (num == 4)
                {
                    Vector3d v1 = pts[1] - pts[0];
                    Vector3d v2 = pts[2] - pts[0];
                    Vector3d v3 = pts[3] - pts[0];
                    double result = VecDotProd(v2, VecCrossProd(v1, v3));
                    return AlgebraRoutines.Pow(result, 2) < tol_sqrd;
                }
                else
                {
                    // Create vector pairs
                    Point3d pt0 = pts[0];
                    Point3d pt1 = pts[1];
                    Point3d pt2 = pts[2];
                    Vector3d u = pt1 - pt0;
                    Vector3d v = pt2 - pt0;
                    // n is the normal of the first three points. Each later pair of consecutive
                    // edge vectors must have a cross product parallel to n, which makes n × (u ×
                    // v) zero. Any component whose square exceeds Tolerance squared marks the set
                    // as non-planar.
                    Vector3d n = VecCrossProd(u, v);
                    for (int i = 0; i < num - 2; i++)
                    {
                        u = v;
                        v = pts[i + 2] - pts[i + 1];
                        Vector3d dotproduct = VecCrossProd(n, VecCrossProd(u, v));
                        if (AlgebraRoutines.Pow(dotproduct.X, 2) > tol_sqrd || AlgebraRoutines.Pow(dotproduct.Y, 2) > tol_sqrd || AlgebraRoutines.Pow(dotproduct.Z, 2) > tol_sqrd) return false;
                    }
                    return true;
                }
            }

            /// <summary>
            /// Two regions count as coplanar when both are planar and the second's start point lies
            /// on the plane built from the first; only that one point of the second curve is
            /// tested.
            /// </summary>
            private static bool IsCoplanar(this Curve region1, Curve region2)
            {
                if (!region1.IsPlanar() || !region2.IsPlanar()) return false;
                else
                {
                    Plane pl = PlaneFromRegion(region1);
                    if (IsPtOnPlane(region2.PointAtStart, pl)) return true;
                    else return false;
                }
            }

            /// <summary>
            /// Array form of the same test: every curve must be planar, and each later curve's
            /// start point must lie on the plane of regions[0]. The array needs at least one curve
            /// for regions[0] to exist.
            /// </summary>
            internal static bool IsCoplanar(this Curve[] regions)
            {
                foreach (Curve crv in regions) if (!crv.IsPlanar()) return false;
                Plane planeFromCrv1 = PlaneFromRegion(regions[0]);
                for (int i = 1; i < regions.Length; i++) if (!IsPtOnPlane(regions[i].PointAtStart, planeFromCrv1)) return false;
                return true;
            }

            /// <summary>
            /// Tests distance to the infinite line, since ClosestPoint is called with
            /// limitToFiniteSegment set to false.
            /// </summary>
            private static bool IsPtOnLine(this Point3d pt, Line ln)
            {
                Point3d closest_pt_in_lni = ln.ClosestPoint(pt, false);
                if (pt.DistanceTo(closest_pt_in_lni) < Tolerance) return true;
                else return false;
            }

            /// <summary>
            /// Uses the parameter of the closest point to get that point, then accepts distances up
            /// to and including Tolerance.
            /// </summary>
            internal static bool IsPtOnCurve(this Point3d pt, Curve curve)
            {
                _ = curve.ClosestPoint(pt, out double param);
                Point3d pt_on_curve = curve.PointAt(param);
                if (pt.DistanceTo(pt_on_curve) > Tolerance) return false;
                else return true;
            }

            /// <summary>
            /// A point is on the segment when it lies on the infinite line and its distances to
            /// both ends add up to the length within Tolerance. For a segment of length 2, a point
            /// 1 from each end gives 1+1 = 2 and passes. A point 3 and 1 from the ends gives 4 and
            /// fails.
            /// </summary>
            internal static bool IsPtOnSegment(this Point3d pt, LineCurve segment)
            {
                Point3d seg_start = segment.PointAtStart;
                Point3d seg_end = segment.PointAtEnd;
                if (!IsPtOnLine(pt, new Line(seg_start, seg_end)))
                {
                    return false;
                }
                else
                {
                    double length = seg_start.DistanceTo(seg_end);
                    // A zero-length segment has no interior, so no point counts as on it.
                    if (length == 0) { return false; }
                    double len1 = seg_start.DistanceTo(pt);
                    double len2 = seg_end.DistanceTo(pt);
                    if (Math.Abs(len1 + len2 - length) <= Tolerance) return true;
                    else return false;
                }                
            }

            /// <summary>
            /// plane.DistanceTo is signed, so its absolute value is compared; points up to and
            /// including Tolerance away count as on the plane.
            /// </summary>
            private static bool IsPtOnPlane(this Point3d pt, Plane plane)
            {
                double distance = plane.DistanceTo(pt);
                if (Math.Abs(distance) > Tolerance) return false;
                else return true;
            }

            /// <summary>
            /// Derives the plane from the region and defers to the overload below.
            /// </summary>
            internal static bool IsPtInsideRegion(this Point3d pt, Curve region, bool strict = false)
            {
                Plane plane = PlaneFromRegion(region);
                return IsPtInsideRegion(pt, region, plane, strict);
            }

            /// <summary>
            /// Points off the region's plane are rejected first, so the Contains test only sees
            /// points lying in that plane. With strict false, boundary points (Coincident) count as
            /// inside; with strict true, only Inside does.
            /// </summary>
            internal static bool IsPtInsideRegion(this Point3d pt, Curve region, Plane plane, bool strict = false)
            {
                if (!IsPtOnPlane(pt, plane)) return false;

                PointContainment containment = region.Contains(pt, plane, Tolerance);
                if (!strict)
                {
                    if (containment == PointContainment.Inside || containment == PointContainment.Coincident) return true;
                }
                else
                {
                    if (containment == PointContainment.Inside) return true;
                }
                return false;
            }

            /// <summary>
            /// A segment lies on the line when both its end points do; IntersectionLineDomain uses
            /// this to tell collinear segments from crossing ones.
            /// </summary>
            private static bool IsSegOnLine(this LineCurve seg, Line ln)
            {
                return IsPtOnLine(seg.PointAtStart, ln) && IsPtOnLine(seg.PointAtEnd, ln);
            }

            #endregion

            #region curve_services

            /// <summary>
            /// Groups coplanar closed regions into an outer boundary and holes. The largest-area
            /// curve becomes the master, and each other curve lying wholly inside it becomes a
            /// hole; curves that overlap it or lie outside are dropped. Returns null when the
            /// curves are not coplanar or the master is invalid. A single curve comes back as its
            /// own master with no holes.
            /// </summary>
            internal static Tuple<Curve, Curve[], Plane> MasterRegionVoids(this Curve[] regions)
            {
                if (IsCoplanar(regions))
                {
                    Curve master;
                    List<Curve> holesContained = new List<Curve>();
                    Plane regionPlane;
                    if (regions.Length > 1)
                    {
                        SortedList<double, Curve> areaSorter = new SortedList<double, Curve>();
                        // SortedList orders by area, so the last value is the largest. Two curves
                        // with exactly the same area make Add throw, since the key would repeat.
                        foreach (Curve crv in regions) areaSorter.Add(Rhino.Geometry.AreaMassProperties.Compute(crv).Area, crv);
                        master = areaSorter.Values[areaSorter.Count - 1];
                        regionPlane = PlaneFromRegion(master);
                        if (master.IsValid)
                        {
                            for (int i = 0; i < areaSorter.Count - 1; i++)
                            {
                                Curve crv = areaSorter.Values[i];
                                // BInsideA means crv lies entirely inside master; every candidate
                                // is judged in the master's plane.
                                RegionContainment containmentInfo = Curve.PlanarClosedCurveRelationship(master, crv, regionPlane, Tolerance);
                                if (containmentInfo == RegionContainment.BInsideA) holesContained.Add(crv);
                            }
                        }
                        else return null;
                    }
                    else
                    {
                        master = regions[0];
                        regionPlane = PlaneFromRegion(master);
                    }
                    return new Tuple<Curve, Curve[], Plane>(master, holesContained.ToArray(), regionPlane);
                }
                else return null;
            }

            /// <summary>
            /// Builds a plane through three points at 0, 33 and 66 percent of the curve's length.
            /// Its X axis points toward the second point, and the third fixes the Y direction. Open
            /// or non-planar curves get a default-constructed Plane instead.
            /// </summary>
            internal static Plane PlaneFromRegion(this Curve region)
            {
                if (region.IsClosed && region.IsPlanar())
                {
                    Point3d p0 = region.PointAtNormalizedLength(0.0);
                    Point3d p1 = region.PointAtNormalizedLength(0.33);
                    Point3d p2 = region.PointAtNormalizedLength(0.66);
                    return new Plane(p0, new Vector3d(p1) - new Vector3d(p0), new Vector3d(p2) - new Vector3d(p0));
                }
                else return new Plane();
            }

            /// <summary>
            /// Maps normalised U and V (0 to 1) onto the parameter domains of the planar face built
            /// from the region, so U = V = 0.5 picks the middle of both ranges. The face's
            /// untrimmed surface can reach past the outline, so a point that falls outside is moved
            /// to the closest point on the boundary.
            /// </summary>
            internal static Point3d PtAtParam(this Curve region, double U, double V)
            {
                Brep[] brep = Rhino.Geometry.Brep.CreatePlanarBreps(region, Tolerance);
                BrepFace srf = brep[0].Faces[0];
                Interval intervalU = srf.Domain(0); double uValue = intervalU.ParameterAt(U);
                Interval intervalV = srf.Domain(1); double vValue = intervalV.ParameterAt(V);
                Point3d ptAtParam = srf.PointAt(uValue, vValue);
                Plane planeFromRegion = PlaneFromRegion(region);
                PointContainment containmentInfo = region.Contains(ptAtParam, planeFromRegion, Tolerance);
                if (containmentInfo == PointContainment.Inside || containmentInfo == PointContainment.Coincident) return ptAtParam;
                else return ClosestPtToRegion(ptAtParam, region, planeFromRegion);
            }

            /// <summary>
            /// Subtracts every cutter in region2 from the regions in region1, one cutter per
            /// recursion level. count indexes the current cutter, and recursion stops when it
            /// reaches region2.Length, so two cutters mean three calls.
            /// </summary>
            internal static Curve[] DifferenceRegionRegion(Curve[] region1, Curve[] region2, Plane plane, int count = 0)
            {
                if (count == region2.Length) return region1;

                List<Curve> regions = new List<Curve>(region1);
                // Iterating backwards lets RemoveAt(i) drop the current curve without shifting the
                // curves still to be visited. Pieces added at the end sit past the index, so the
                // same cutter does not cut them again.
                for (int i = regions.Count - 1; i >= 0; i--)
                {
                    Curve crv1 = regions[i];
                    Curve crv2 = region2[count];
                    // Each curve's Domain is reset to [0, 1] in place, so the curve objects passed
                    // in are changed too.
                    crv1.Domain = new Interval(0, 1);
                    crv2.Domain = new Interval(0, 1);
                    if (IsCoplanar(crv1, crv2))
                    {
                        RegionContainment containmentInfo = Curve.PlanarClosedCurveRelationship(crv1, crv2, plane, Tolerance);
                        // Only a mutual intersection produces a difference; a region wholly inside
                        // the cutter, containing it, or apart from it is kept unchanged.
                        if (containmentInfo == RegionContainment.MutualIntersection)
                        {
                            Curve[] boolean = Curve.CreateBooleanDifference(
                                crv1.Simplify(
                                    CurveSimplifyOptions.All, Tolerance, Tolerance
                                    ),
                                crv2.Simplify(
                                    CurveSimplifyOptions.All, Tolerance, Tolerance
                                    ),
                                Tolerance
                                ); 
                            // An empty boolean result leaves the original curve in the list.
                            if (boolean.Length != 0)
                            {
                                regions.RemoveAt(i);
                                regions.AddRange(boolean);
                            }
                            else continue;
                        }
                    }                    
                }
                return DifferenceRegionRegion(regions.ToArray(), region2, plane, count + 1);
            }

            #endregion

            #region intersection

            /// <summary>
            /// Collects where a line meets a region's boundary. Intersection events whose two
            /// points agree within Tolerance count, and so does every vertex of the boundary's
            /// segments that lies on the infinite line, so touched corners are reported too.
            /// Duplicates are skipped only by exact Point3d equality. A miss returns false with a
            /// one-element array holding a default point, so callers check Item1 before reading
            /// Item2.
            /// </summary>
            private static Tuple<bool, Point3d[]> IntersectionLineRegion(Line ln, Curve region)
            {
                CurveIntersections ccx = Intersection.CurveLine(region, ln, Tolerance, Tolerance);
                if (ccx != null)
                {
                    List<Point3d> resultArray = new List<Point3d>();
                    for (int i = 0; i < ccx.Count; i++)
                    {
                        IntersectionEvent evt = ccx[i];
                        Point3d pt0 = evt.PointA;
                        Point3d pt1 = evt.PointB;
                        if (pt0.DistanceTo(pt1) < Tolerance) resultArray.Add(pt0);
                    }
                    foreach (Curve crv_2 in region.DuplicateSegments())
                    {
                        Point3d crv_pt0 = crv_2.PointAtStart;
                        Point3d crv_pt1 = crv_2.PointAtEnd;
                        if (IsPtOnLine(crv_pt0, ln) && !resultArray.Contains(crv_pt0)) resultArray.Add(crv_pt0);
                        if (IsPtOnLine(crv_pt1, ln) && !resultArray.Contains(crv_pt1)) resultArray.Add(crv_pt1);
                    }
                    if (resultArray.Count == 0) return new Tuple<bool, Point3d[]>(false, new Point3d[1]);
                    return new Tuple<bool, Point3d[]>(true, resultArray.ToArray());
                }
                else return new Tuple<bool, Point3d[]>(false, new Point3d[1]);
            }            

            /// <summary>
            /// Intersects the infinite line through the segment with ln, then keeps the hit only if
            /// it lies on the segment itself.
            /// </summary>
            private static Tuple<bool, Point3d> IntersectionSegmentLine(LineCurve seg, Line ln)
            {
                Tuple<bool, Point3d> ll_intersect = IntersectionLineLine(new Line(seg.PointAtStart, seg.PointAtEnd), ln);
                if (!ll_intersect.Item1) return new Tuple<bool, Point3d>(false, new Point3d());
                else
                {
                    Point3d point = ll_intersect.Item2;
                    if (IsPtOnSegment(point, seg)) return new Tuple<bool, Point3d>(true, point);
                    else return new Tuple<bool, Point3d>(false, new Point3d());
                }
            }

            /// <summary>
            /// Closest-approach test for two infinite lines. plane_normal is perpendicular to both
            /// directions. Each line gets a plane containing it and that common perpendicular, so
            /// crossing the other line with that plane gives the other line's point nearest to it.
            /// The lines meet when these two nearest points are within Tolerance, and ln1's point
            /// is returned.
            /// </summary>
            private static Tuple<bool, Point3d> IntersectionLineLine(Line ln1, Line ln2)
            {
                Vector3d dir_ln1 = ln1.PointAt(1) - ln1.PointAt(0);
                Vector3d dir_ln2 = ln2.PointAt(1) - ln2.PointAt(0);
                Vector3d plane_normal = VecCrossProd(dir_ln1, dir_ln2);
                Vector3d normal_ln1 = VecCrossProd(dir_ln1, plane_normal);
                Vector3d normal_ln2 = VecCrossProd(dir_ln2, plane_normal);
                normal_ln1.Unitize();
                normal_ln2.Unitize();
                Plane plane_ln1 = new Plane(ln1.PointAt(0), normal_ln1);
                Plane plane_ln2 = new Plane(ln2.PointAt(0), normal_ln2);

                Tuple<bool, Point3d> ln1_int_pl_ln2 = IntersectionLinePlane(ln1, plane_ln2);
                Tuple<bool, Point3d> ln2_int_pl_ln1 = IntersectionLinePlane(ln2, plane_ln1);
                if (ln1_int_pl_ln2.Item1 && ln2_int_pl_ln1.Item1)
                {
                    Point3d intPt = ln1_int_pl_ln2.Item2;
                    if (intPt.DistanceTo(ln2_int_pl_ln1.Item2) < Tolerance) return new Tuple<bool, Point3d>(true, ln1_int_pl_ln2.Item2);
                    else return new Tuple<bool, Point3d>(false, new Point3d());
                }
                else return new Tuple<bool, Point3d>(false, new Point3d());
            }

            /// <summary>
            /// Runs RhinoCommon's curve-curve intersection and returns the first event whose two
            /// points agree within Tolerance; a miss returns false with a default point.
            /// </summary>
            internal static Tuple<bool, Point3d> IntersectionSegmentSegment(LineCurve seg1, LineCurve seg2)
            {
                    CurveIntersections ccx = Intersection.CurveCurve(seg1, seg2, Tolerance, Tolerance);
                    for (int i = 0; i < ccx.Count; i++)
                    {
                        Point3d resultPoint = ccx[i].PointA;
                        if (resultPoint.DistanceTo(ccx[i].PointB) < Tolerance)
                        {
                            return new Tuple<bool, Point3d>(true, resultPoint);
                        }
                    }
                    return new Tuple<bool, Point3d>(false, new Point3d());
            }

            /// <summary>
            /// Intersects the infinite line through PointAt(0) and PointAt(1) with the plane. The
            /// hit is p0 + t·(p1 − p0), with t = −n·(p0 − o) / n·(p1 − p0). For a plane through the
            /// origin with normal Z and a line from (0,0,1) to (0,0,3): n·d = 2, t = −1/2, and the
            /// hit is (0,0,0).
            /// </summary>
            private static Tuple<bool, Point3d> IntersectionLinePlane(Line ln, Plane plane)
            {
                Point3d lnPt0 = ln.PointAt(0);
                Point3d lnPt1 = ln.PointAt(1);
                Point3d o3 = plane.Origin;
                Vector3d n3 = plane.Normal;
                Vector3d vec3 = lnPt1 - lnPt0;
                double dotProd_Normal_Difference = VecDotProd(n3, vec3);
                // The line counts as parallel when n·d is within Tolerance. Neither vector is
                // normalised first, so the cut-off scales with the line's length and the normal's
                // length.
                if (AlgebraRoutines.Abs(dotProd_Normal_Difference) <= Tolerance) return new Tuple<bool, Point3d>(false, new Point3d());

                Vector3d vec4 = lnPt0 - o3;
                double fac = -VecDotProd(n3, vec4) / dotProd_Normal_Difference;
                vec3 *= fac;
                return new Tuple<bool, Point3d>(true, lnPt0 + vec3);
            }

            /// <summary>
            /// Splits a segment against a coplanar region into inside pieces, outside pieces and,
            /// when the segment only touches the region, the touching points. A segment that is not
            /// coplanar returns false with empty arrays. A coplanar segment whose line never meets
            /// the boundary returns true with empty arrays.
            /// </summary>
            internal static Tuple<bool, LineCurve[], LineCurve[], Point3d[]> IntersectionSegmentRegion(LineCurve seg, Curve region)
            {
                // IsCoplanar checks only the segment's start point, so the end point is tested
                // against the region's plane separately.
                if (!region.IsCoplanar(seg) || !IsPtOnPlane(seg.PointAtEnd, PlaneFromRegion(region)))
                {
                    return new Tuple<bool, LineCurve[], LineCurve[], Point3d[]>(false, new LineCurve[0], new LineCurve[0], new Point3d[0]);
                }
                Line ln = new Line(seg.PointAtStart, seg.PointAtEnd);
                Tuple<bool, Point3d[]> intResult = IntersectionLineRegion(ln, region);
                if (intResult.Item1)
                {
                    SortedList<double, Point3d> setOfPts = new SortedList<double, Point3d>();
                    // Parameters on ln, which runs from the segment's start to its end, are the
                    // sort keys. A boundary hit is added between the ends only if it lies on the
                    // segment, is not already a key, and is more than Tolerance in parameter from
                    // both ends.
                    double param_1 = ln.ClosestParameter(seg.PointAtStart);
                    double param_2 = ln.ClosestParameter(seg.PointAtEnd);
                    setOfPts.Add(param_1, seg.PointAtStart);
                    setOfPts.Add(param_2, seg.PointAtEnd);
                    foreach (Point3d pt in intResult.Item2)
                    {
                        double param_3 = ln.ClosestParameter(pt);
                        if (!setOfPts.ContainsKey(param_3) && IsPtOnSegment(pt, seg)
                            && Math.Abs(param_1 - param_3) > Tolerance
                            && Math.Abs(param_2 - param_3) > Tolerance
                            ) setOfPts.Add(param_3, pt);
                    }
                    if (setOfPts.Any())
                    {
                        Point3d[] sorted_pts = setOfPts.Values.ToArray();
                        // Consecutive sorted points become pieces, each classified by its midpoint
                        // in the region's plane.
                        Tuple<LineCurve[], LineCurve[], Point3d[]> inside_outside = InOutSegsFromSortedColinearPts(ln.Direction, sorted_pts, region, PlaneFromRegion(region));
                        return new Tuple<bool, LineCurve[], LineCurve[], Point3d[]>(true, inside_outside.Item1, inside_outside.Item2, inside_outside.Item3);
                    }
                    else return new Tuple<bool, LineCurve[], LineCurve[], Point3d[]>(false, new LineCurve[0], new LineCurve[0], new Point3d[0]);
                }
                else return new Tuple<bool, LineCurve[], LineCurve[], Point3d[]>(true, new LineCurve[0], new LineCurve[0], new Point3d[0]);
            }

            /// <summary>
            /// Restricts a Domain to a line. Domain points on the line keep their in or out list;
            /// segments along the line add their end points to the sort, and segments crossing it
            /// add their crossing point. A region hit gives a point when there is exactly one;
            /// otherwise its points join the sort unless listed among the domain's out points. The
            /// sorted points are cut into in and out segments, the result carries no regions, and
            /// an empty domain gives a default Domain.
            /// </summary>
            internal static Domain IntersectionLineDomain(Domain domain, Line line)
            {
                List<Point3d> ptsIn = new List<Point3d>(), ptsOut = new List<Point3d>();
                if (!domain.isEmpty)
                {
                    // Keyed by parameter along the line, so points come out in line order; a
                    // repeated parameter keeps the first point.
                    SortedList<double, Point3d> pointsSorting = new SortedList<double, Point3d>();
                    if (domain.PointsIn.Length != 0)
                    {
                        foreach (Point3d point in domain.PointsIn) if (IsPtOnLine(point, line) && !ptsIn.Contains(point) && !ptsOut.Contains(point)) ptsIn.Add(point);
                    }
                    if (domain.PointsOut.Length != 0)
                    {
                        foreach (Point3d point in domain.PointsOut) if (IsPtOnLine(point, line) && !ptsOut.Contains(point)) ptsOut.Add(point);
                    }
                    if (domain.SegmentsIn.Length != 0)
                    {
                        foreach (LineCurve seg in domain.SegmentsIn)
                        {
                            if (IsSegOnLine(seg, line))
                            {
                                Point3d seg_pt0 = seg.PointAtStart, seg_pt1 = seg.PointAtEnd;
                                double seg_param0 = line.ClosestParameter(seg_pt0), seg_param1 = line.ClosestParameter(seg_pt1);
                                if (!pointsSorting.ContainsKey(seg_param0)) pointsSorting.Add(seg_param0, seg_pt0);
                                if (!pointsSorting.ContainsKey(seg_param1)) pointsSorting.Add(seg_param1, seg_pt1);
                            }
                            else
                            {
                                Tuple<bool, Point3d> result = IntersectionSegmentLine(seg, line);
                                Point3d resultPt = result.Item2;
                                if (result.Item1 && !ptsIn.Contains(resultPt)) ptsIn.Add(resultPt);
                            }
                        }
                    }
                    if (domain.SegmentsOut.Length != 0)
                    {
                        foreach (LineCurve seg in domain.SegmentsOut)
                        {
                            if (IsSegOnLine(seg, line))
                            {
                                Point3d seg_pt0 = seg.PointAtStart, seg_pt1 = seg.PointAtEnd;
                                double seg_param0 = line.ClosestParameter(seg_pt0), seg_param1 = line.ClosestParameter(seg_pt1);
                                if (!pointsSorting.ContainsKey(seg_param0)) pointsSorting.Add(seg_param0, seg_pt0);
                                if (!pointsSorting.ContainsKey(seg_param1)) pointsSorting.Add(seg_param1, seg_pt1);
                            }
                            else
                            {
                                Tuple<bool, Point3d> result = IntersectionSegmentLine(seg, line);
                                Point3d resultPt = result.Item2;
                                if (result.Item1 && !ptsOut.Contains(resultPt)) ptsOut.Add(resultPt);
                            }
                        }
                    }
                    if (domain.FlatRegionsIn.Length != 0)
                    {
                        foreach (Curve crv in domain.FlatRegionsIn)
                        {
                            Tuple<bool, Point3d[]> result = IntersectionLineRegion(line, crv);
                            if (result.Item1)
                            {
                                if (result.Item2.Length == 1) { if (!ptsIn.Contains(result.Item2[0])) ptsIn.Add(result.Item2[0]); }
                                else
                                {
                                    foreach (Point3d resultPt in result.Item2)
                                    {
                                        if (!domain.PointsOut.Contains(resultPt))
                                        {
                                            double param = line.ClosestParameter(resultPt);
                                            if (!pointsSorting.ContainsKey(param)) pointsSorting.Add(param, resultPt);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (domain.FlatRegionsOut.Length != 0)
                    {
                        foreach (Curve crv in domain.FlatRegionsOut)
                        {
                            Tuple<bool, Point3d[]> result = IntersectionLineRegion(line, crv);
                            if (result.Item1)
                            {
                                if (result.Item2.Length == 1) { if (!ptsOut.Contains(result.Item2[0])) ptsOut.Add(result.Item2[0]); }
                                else
                                {
                                    foreach (Point3d resultPt in result.Item2)
                                    {
                                        if (!domain.PointsOut.Contains(resultPt))
                                        {
                                            double param = line.ClosestParameter(resultPt);
                                            if (!pointsSorting.ContainsKey(param)) pointsSorting.Add(param, resultPt);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    var sortedSegs = InOutSegsFromSortedColinearPts(pointsSorting.Values.ToArray(), domain);
                    return new Domain(ptsIn.ToArray(), ptsOut.ToArray(), sortedSegs.Item1, sortedSegs.Item2, 
                        new Curve[0], new Curve[0], false);
                }
                else return new Domain();
            }

            /// <summary>
            /// Intersects two Domains, first category by category, then across categories. Points
            /// match by exact equality; segments match when identical, when the other lies along
            /// this one end to end, or else at their crossing point. Closed flat regions are
            /// intersected with a boolean. Domain in-points that other holds, and in-segments that
            /// cross no in-region of other but start inside it, are also kept. Points lying on a
            /// kept segment are then removed.
            /// </summary>
            internal static Domain IntersectionDomainDomain(Domain domain, Domain other)
            {
                List<Point3d> result_PtsIn = new List<Point3d>(), result_PtsOut = new List<Point3d>();
                List<LineCurve> result_SegsIn = new List<LineCurve>(), result_SegsOut = new List<LineCurve>();
                List<Curve> result_RegionsIn = new List<Curve>(), result_RegionsOut = new List<Curve>();
                if (domain.PointsIn.Length != 0 && other.PointsIn.Length != 0)
                {
                    foreach (Point3d point in domain.PointsIn) if (other.PointsIn.Contains(point)) result_PtsIn.Add(point);
                }
                if (domain.PointsOut.Length != 0 && other.PointsOut.Length != 0)
                {
                    foreach (Point3d point in domain.PointsOut) if (other.PointsOut.Contains(point)) result_PtsOut.Add(point);
                }
                if (domain.SegmentsIn.Length != 0 && other.SegmentsIn.Length != 0)
                {
                    foreach (LineCurve seg1 in domain.SegmentsIn)
                    {
                        Point3d seg1_pt0 = seg1.PointAtStart, seg1_pt1 = seg1.PointAtEnd;
                        foreach (LineCurve seg2 in other.SegmentsIn)
                        {
                            Point3d seg2_pt0 = seg2.PointAtStart, seg2_pt1 = seg2.PointAtEnd;
                            // In-segments match when identical in either direction; the
                            // out-segment check below accepts only the same direction.
                            if (seg1_pt0 == seg2_pt0 && seg1_pt1 == seg2_pt1 || seg1_pt0 == seg2_pt1 && seg1_pt1 == seg2_pt0) result_SegsIn.Add(seg1);
                            else
                            {
                                seg1.ClosestPoint(seg2_pt0, out double seg1_pt0_param);
                                seg1.ClosestPoint(seg2_pt1, out double seg1_pt1_param);
                                Point3d seg1_closest_pt0 = seg1.PointAt(seg1_pt0_param), seg1_closest_pt1 = seg1.PointAt(seg1_pt1_param);
                                var tuple = IntersectionSegmentSegment(seg1, seg2);
                                // Projects seg2's ends onto seg1. When the projections are
                                // distinct and both sit on seg2's ends, seg2 lies within seg1 and
                                // that stretch is kept as an overlap. A partial overlap fails this
                                // test and falls back to the crossing point, if any.
                                if (seg1_closest_pt0.DistanceTo(seg1_closest_pt1) > Tolerance && seg1_closest_pt0.DistanceTo(seg2_pt0) < Tolerance && seg1_closest_pt1.DistanceTo(seg2_pt1) < Tolerance) result_SegsIn.Add(new LineCurve(seg1_closest_pt0, seg1_closest_pt1));
                                else if (tuple.Item1) result_PtsIn.Add(tuple.Item2);
                            }
                        }
                    }
                }
                if (domain.SegmentsOut.Length != 0 && other.SegmentsOut.Length != 0)
                {
                    foreach (LineCurve seg1 in domain.SegmentsOut)
                    {
                        Point3d seg1_pt0 = seg1.PointAtStart, seg1_pt1 = seg1.PointAtEnd;
                        foreach (LineCurve seg2 in other.SegmentsOut)
                        {
                            Point3d seg2_pt0 = seg2.PointAtStart, seg2_pt1 = seg2.PointAtEnd;
                            if (seg1_pt0 == seg2_pt0 && seg1_pt1 == seg2_pt1) result_SegsOut.Add(seg1);
                            else
                            {
                                seg1.ClosestPoint(seg2_pt0, out double seg1_pt0_param);
                                seg1.ClosestPoint(seg2_pt1, out double seg1_pt1_param);
                                Point3d seg1_closest_pt0 = seg1.PointAt(seg1_pt0_param), seg1_closest_pt1 = seg1.PointAt(seg1_pt1_param);
                                var tuple = IntersectionSegmentSegment(seg1, seg2);
                                if (seg1_closest_pt0.DistanceTo(seg1_closest_pt1) > Tolerance && seg1_closest_pt0.DistanceTo(seg2_pt0) < Tolerance && seg1_closest_pt1.DistanceTo(seg2_pt1) < Tolerance) result_SegsOut.Add(new LineCurve(seg1_closest_pt0, seg1_closest_pt1));
                                else if (tuple.Item1) result_PtsOut.Add(tuple.Item2);
                            }
                        }
                    }
                }
                if (domain.FlatRegionsIn.Length != 0 && other.FlatRegionsIn.Length != 0)
                {
                    foreach (Curve crv1 in domain.FlatRegionsIn)
                    {
                        foreach (Curve crv2 in other.FlatRegionsIn)
                        {
                            if (crv1.IsClosed && crv2.IsClosed)
                            {
                                // Open curves are skipped, and a null boolean result adds nothing.
                                Curve[] result = Curve.CreateBooleanIntersection(crv1, crv2, Tolerance);
                                if(result != null) result_RegionsIn.AddRange(result);
                            }
                        }
                    }
                }
                if (domain.FlatRegionsOut.Length != 0 && other.FlatRegionsOut.Length != 0)
                {
                    foreach (Curve crv1 in domain.FlatRegionsOut)
                    {
                        foreach (Curve crv2 in other.FlatRegionsOut)
                        {
                            if (crv1.IsClosed && crv2.IsClosed)
                            {
                                Curve[] result = Curve.CreateBooleanIntersection(crv1, crv2, Tolerance);
                                if(result != null) result_RegionsOut.AddRange(result);
                            }
                        }
                    }
                }
                // Cross-category pass: in-points of domain that other holds are added even if they
                // were already matched above.
                foreach (Point3d pt in domain.PointsIn) if (other.IsPtInside(pt, true)) result_PtsIn.Add(pt);
                foreach(LineCurve seg in domain.SegmentsIn)
                {
                    foreach(Curve region in other.FlatRegionsIn)
                    {
                        CurveIntersections ccx = Intersection.CurveCurve(seg, region, Tolerance, Tolerance);
                        // A segment that meets no boundary of the region is either wholly inside
                        // or wholly outside it, so its start point decides which.
                        if (ccx.Count == 0)
                        {
                            if (IsPtInsideRegion(seg.PointAtStart, region)) result_SegsIn.Add(seg);
                        }
                    }
                }
                // Removal works on copies, walking backwards so RemoveAt does not shift points
                // still to be checked; break stops at the first segment holding the point.
                List<Point3d> result_PtsIn_copy = new List<Point3d>(result_PtsIn);
                if (result_PtsIn.Count > 0 && result_SegsIn.Count > 0) 
                {
                    for (int ptIter = result_PtsIn_copy.Count - 1; ptIter > -1; ptIter--)
                    {
                        foreach (LineCurve seg in result_SegsIn)
                        {
                            if (IsPtOnSegment(result_PtsIn_copy[ptIter], seg))
                            {
                                result_PtsIn_copy.RemoveAt(ptIter);
                                break;
                            }
                        }
                    }
                }
                List<Point3d> result_PtsOut_copy = new List<Point3d>(result_PtsOut);
                if (result_PtsOut.Count > 0 && result_SegsOut.Count > 0)
                {
                    for (int ptIter = result_PtsOut_copy.Count - 1; ptIter > -1; ptIter--)
                    {
                        foreach (LineCurve seg in result_SegsOut)
                        {
                            if (IsPtOnSegment(result_PtsOut_copy[ptIter], seg))
                            {
                                result_PtsOut_copy.RemoveAt(ptIter);
                                break;
                            }
                        }
                    }
                }

                return new Domain(result_PtsIn_copy.ToArray(), result_PtsOut_copy.ToArray(), result_SegsIn.ToArray(), result_SegsOut.ToArray(),
                    result_RegionsIn.ToArray(), result_RegionsOut.ToArray(), true); 
            }

            #endregion

            #region geometry_service

            /// <summary>
            /// Convexity test of a closed point loop. The first two points are appended so every
            /// vertex, including the wrap from last to first, gets its turn triple. Each turn's
            /// cross product must point the same way as the first turn's, with a dot product of at
            /// least 0; a collinear triple gives a zero cross product and passes. For the square
            /// (0,0),(1,0),(1,1),(0,1), all four turns point along -Z, so it is convex.
            /// </summary>
            private static bool IsConvex(this Point3d[] pts)
            {
                List<Point3d> points = pts.ToList();
                points.Add(pts[0]);
                points.Add(pts[1]);

                Vector3d vec1 = points[0] - points[1];
                Vector3d vec2 = points[2] - points[1];
                Vector3d previousVec = VecCrossProd(vec1, vec2);

                // Starting at i = 0 repeats the reference turn, which always passes.
                for (int i = 0; i < points.Count - 2; i++)
                {
                    vec1 = points[i] - points[i + 1];
                    vec2 = points[i + 2] - points[i + 1];
                    Vector3d crossProd = VecCrossProd(vec1, vec2);
                    double dotProd = VecDotProd(crossProd, previousVec);
                    if (dotProd >= 0) continue;
                    else return false;
                }

                return true;
            }

            /// <summary>
            /// Convex check through dot product on region's points.
            /// </summary>
            internal static bool IsConvex(this Curve region)
            {
                Point3d[] pts = region.ToPoints(false);
                return pts.IsConvex();
            }

            /// <summary>
            /// Convex hull in the XY plane, returned as a closed polyline converted to a NURBS
            /// curve. FindLowest, AngleSort and GrahamSort reorder the list in place, so the
            /// caller's list changes. Turns are judged from X and Y only. At least two points are
            /// needed, since GrahamSort seeds the hull from the first two.
            /// </summary>
            internal static Curve ConvexHull2D(List<Point3d> inputPoints)
            {
                return new Polyline(GrahamSort(AngleSort(FindLowest(inputPoints)))).ToNurbsCurve();
            }

            /// <summary>
            /// Swaps the point with the smallest Y, ties broken by the larger X, into index 0.
            /// Picking the rightmost lowest point puts every other point at an angle between 0 and
            /// π from the X axis, with points on the same horizontal line at π. Between (0,0) and
            /// (2,0), (2,0) is chosen.
            /// </summary>
            private static List<Point3d> FindLowest(List<Point3d> inputPoints)
            {
                int lowestIndex = 0;
                for (int j = 1; j < inputPoints.Count; j++)
                {
                    if (inputPoints[j].Y < inputPoints[lowestIndex].Y 
                        || (inputPoints[j].Y == inputPoints[lowestIndex].Y 
                        && inputPoints[j].X > inputPoints[lowestIndex].X))
                        lowestIndex = j;
                }
                Point3d temp = inputPoints[0];
                inputPoints[0] = inputPoints[lowestIndex];
                inputPoints[lowestIndex] = temp;
                return inputPoints;
            }

            /// <summary>
            /// Exchange sort, O(n²), of points 1 onward by the unsigned angle between the X axis
            /// and the vector from the pivot at index 0; the pivot itself never moves. When the
            /// first test does not swap and the angles agree within Tolerance, compared in radians,
            /// the nearer point goes first.
            /// </summary>
            private static List<Point3d> AngleSort(List<Point3d> inputPoints)
            {
                for (int i = 1; i < inputPoints.Count - 1; i++)
                {
                    for (int j = i + 1; j < inputPoints.Count; j++)
                    {
                        double angle1 = Vector3d.VectorAngle(
                            Vector3d.XAxis, new Vector3d(inputPoints[i] - inputPoints[0])),
                        angle2 = Vector3d.VectorAngle(
                            Vector3d.XAxis, new Vector3d(inputPoints[j] - inputPoints[0]));
                        if (angle1 > angle2) // swap
                        {
                            Point3d temp = inputPoints[i];
                            inputPoints[i] = inputPoints[j];
                            inputPoints[j] = temp;
                        }
                        else if (Math.Abs(angle1 - angle2) < Tolerance)
                        {
                            double dist1 = (inputPoints[i] - inputPoints[0]).Length;
                            double dist2 = (inputPoints[j] - inputPoints[0]).Length;
                            if (dist2 < dist1)
                            {
                                Point3d temp = inputPoints[i];
                                inputPoints[i] = inputPoints[j];
                                inputPoints[j] = temp;
                            }
                        }
                    }
                }
                return inputPoints;
            }

            /// <summary>
            /// Graham scan over the angle-sorted points, with the pivot and the first sorted point
            /// seeding the hull.
            /// </summary>
            private static List<Point3d> GrahamSort(List<Point3d> inputPoints)
            {
                List<Point3d> outputPoints = new List<Point3d> { inputPoints[0], inputPoints[1] };
                int i = 2;
                while (i < inputPoints.Count)
                {
                    // Determinant is positive when the last hull edge turns counter-clockwise
                    // (left) toward the new point.
                    double det = Determinant(outputPoints[outputPoints.Count - 2], outputPoints[outputPoints.Count - 1], inputPoints[i]);
                    // Left turns and near-collinear turns are kept. A clear right turn pops the
                    // last hull point and retests the same input point; with only the start and
                    // one point left, the input point takes that point's place.
                    if (det > -Tolerance)
                    {
                        outputPoints.Add(inputPoints[i]);
                        i++;
                    }
                    else if (det < 0 && outputPoints.Count > 2) outputPoints.RemoveAt(outputPoints.Count - 1);
                    else
                    {
                        outputPoints[1] = inputPoints[i];
                        i++;
                    }
                }
                // The pivot is appended again so the returned list forms a closed polyline.
                outputPoints.Add(outputPoints[0]);
                return outputPoints;
            }

            /// <summary>
            /// Determinant of the rows [1, x, y] for three points, equal to twice the signed area
            /// of the triangle in XY; it is positive when the points run counter-clockwise. For
            /// (0,0), (1,0), (0,1), only the first product is nonzero and the result is 1.
            /// </summary>
            private static double Determinant(Point3d pt1, Point3d pt2, Point3d pt3)
            {
                double[] m11 = new double[] { 1, pt1.X, pt1.Y };
                double[] m12 = new double[] { 1, pt2.X, pt2.Y };
                double[] m13 = new double[] { 1, pt3.X, pt3.Y };
                double det = (m11[0] * m12[1] * m13[2]) + (m11[1] * m12[2] * m13[0]) + (m11[2] * m12[0] * m13[1]) -
                             (m11[0] * m12[2] * m13[1]) - (m11[1] * m12[0] * m13[2]) - (m11[2] * m12[1] * m13[0]);
                return det;
            }

            /// <summary>
            /// Builds a three-corner Brep with corners at pt and the segment's two end points,
            /// using Tolerance.
            /// </summary>
            internal static Brep TriangularBrep(Point3d pt, LineCurve segment)
            {
                return Brep.CreateFromCornerPoints(pt, segment.PointAtStart, segment.PointAtEnd, Tolerance);
            }

            /// <summary>
            /// Finds a rectangle in the region's plane that encloses the corners of the region's
            /// world-aligned bounding box, plus its diagonal length. Each of the eight corners is
            /// converted to plane coordinates (u, v). The array holds [min v, max v, min u, max u],
            /// seeded with ±10E7 (±1e8), so any coordinate within that range replaces the seed. a
            /// is the (min u, min v) corner and b the (max u, max v) corner, so the returned double
            /// is the diagonal.
            /// </summary>
            internal static Tuple<Rectangle3d, double> PolygonBoundingBoxProperties(this Curve region)
            {
                Plane pl = PlaneFromRegion(region);
                double[] planeCoordinates = new double[4] { 10E7, - 10E7, 10E7, - 10E7 };
                Point3d[] bbCorners = region.GetBoundingBox(false).GetCorners();
                foreach (Point3d pt in bbCorners)
                {
                    _ = pl.ClosestParameter(pt, out double u, out double v);
                    if (planeCoordinates[0] > v) planeCoordinates[0] = v;
                    if (planeCoordinates[1] < v) planeCoordinates[1] = v;
                    if (planeCoordinates[2] > u) planeCoordinates[2] = u;
                    if (planeCoordinates[3] < u) planeCoordinates[3] = u;
                }
                Point3d a = pl.PointAt(planeCoordinates[2], planeCoordinates[0]),
                    b = pl.PointAt(planeCoordinates[3], planeCoordinates[1]);
                Rectangle3d bbDimension = new Rectangle3d(pl, a, b);
                return new Tuple<Rectangle3d, double>(bbDimension, a.DistanceTo(b));
            }

            /// <summary>
            /// Draws a uniform parameter inside the segment's domain; a line curve's parameter runs
            /// linearly, so the point is uniform along its length.
            /// </summary>
            internal static Point3d RandomPtOnSeg(this LineCurve segment, Random random)
            {
                Interval intv = segment.Domain;
                double pt0 = intv.T0, pt1 = intv.T1;
                double rndParam = ((pt1 - pt0) * random.NextDouble()) + pt0;
                return segment.PointAt(rndParam);
            }

            /// <summary>
            /// Rejection sampling: tries up to 1000 uniform parameter pairs over the face's
            /// untrimmed domain. It returns the first point not exterior to the trimmed face, so
            /// inside it or on its edge. If all 1000 tries miss, it returns the default Point3d at
            /// the world origin.
            /// </summary>
            internal static Point3d RandomPtInFlatRegion(this Curve curve, Random random)
            {
                Brep[] brep = Rhino.Geometry.Brep.CreatePlanarBreps(curve, Tolerance);
                BrepFace srf = brep[0].Faces[0];
                Interval intervalU = srf.Domain(0); // srf.Domain(0) is intervalU
                Interval intervalV = srf.Domain(1); // srf.Domain(1) is intervalV
                for (int i = 0; i < 1000; i++)
                {
                    double uValue = intervalU.ParameterAt(random.NextDouble());
                    double vValue = intervalV.ParameterAt(random.NextDouble());
                    if (srf.IsPointOnFace(uValue, vValue) != PointFaceRelation.Exterior) return srf.PointAt(uValue, vValue);
                }
                return new Point3d();
            }

            /// <summary>
            /// Turns points already sorted along one line into segments between neighbours,
            /// classifying each by whether domain holds its midpoint. An empty domain gives three
            /// empty arrays, and a single point comes back alone in the point array. Neighbours no
            /// farther apart than Tolerance produce no segment. Points at 0, 1 and 3 along X give
            /// two segments, judged by midpoints 0.5 and 2.
            /// </summary>
            internal static Tuple<LineCurve[], LineCurve[], Point3d[]> InOutSegsFromSortedColinearPts(Point3d[] pts, Domain domain)
            {
                if (domain.isEmpty) return new Tuple<LineCurve[], LineCurve[], Point3d[]>(new LineCurve[0], new LineCurve[0], new Point3d[0]);
                if (pts.Length == 1) return new Tuple<LineCurve[], LineCurve[], Point3d[]>(new LineCurve[0], new LineCurve[0], new Point3d[] { pts[0] });
                List<LineCurve> inSegs = new List<LineCurve>(), outSegs = new List<LineCurve>();
                for (int i = 0; i < pts.Length - 1; i++)
                {
                    Point3d pt0 = pts[i], pt1 = pts[i + 1];
                    if (pt0.DistanceTo(pt1) > Tolerance)
                    {
                        Point3d midPt = MidPt(pt0, pt1);
                        if(domain.IsPtInside(midPt, false)) inSegs.Add(new LineCurve(pt0, pt1));
                        else outSegs.Add(new LineCurve(pt0, pt1));
                    }
                }
                return new Tuple<LineCurve[], LineCurve[], Point3d[]>(inSegs.ToArray(), outSegs.ToArray(), new Point3d[0]);
            }

            /// <summary>
            /// Region form used by IntersectionSegmentRegion. A pair becomes a piece only when it
            /// is longer than Tolerance and runs in the line's direction; its midpoint then decides
            /// inside or outside.
            /// </summary>
            private static Tuple<LineCurve[], LineCurve[], Point3d[]> InOutSegsFromSortedColinearPts(Vector3d direction, Point3d[] pts, Curve region, Plane plane)
            {
                List<LineCurve> inSegs = new List<LineCurve>(), outSegs = new List<LineCurve>();
                for (int i = 0; i < pts.Length - 1; i++)
                {
                    Point3d pt0 = pts[i], pt1 = pts[i + 1];
                    if (pt0.DistanceTo(pt1) > Tolerance && (direction).IsDirectedLike(pt1 - pt0))
                    {
                        Point3d midPt = MidPt(pt0, pt1);
                        if (IsPtInsideRegion(midPt, region, plane)) inSegs.Add(new LineCurve(pt0, pt1));
                        else outSegs.Add(new LineCurve(pt0, pt1));
                    }
                }
                // If no piece is inside but some are outside, the segment only touches the region,
                // so the pieces are dropped and the sorted points lying in the region are returned
                // instead. A segment passing through one corner of a square gives start, corner
                // and end; both halves test outside, and only the corner is returned.
                if(inSegs.Count == 0 && outSegs.Count != 0)
                {
                    List<Point3d> inPts = new List<Point3d>();
                    foreach(Point3d pt in pts)
                    {
                        if (IsPtInsideRegion(pt, region, plane)) inPts.Add(pt);
                    }
                    return new Tuple<LineCurve[], LineCurve[], Point3d[]>(new LineCurve[0], new LineCurve[0], inPts.ToArray());
                }
                return new Tuple<LineCurve[], LineCurve[], Point3d[]>(inSegs.ToArray(), outSegs.ToArray(), new Point3d[0]);
            }

            #endregion
        }
        #endregion
    }
}
