/*
 * Computes a 2D isovist, the part of a planar polygon seen from a point, with RhinoCommon curve
 * and region booleans. Both IsoVist2D overloads call IsoVist2DWithVoids, which first casts a long
 * wedge from the point through each boundary segment, collects what lies beyond segments whose
 * midpoint sightline meets the boundary more than once, and subtracts that from the polygon. If
 * void polygons are given, it then removes their shadows, restores the ground facing the point,
 * and intersects the two results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Libra.Core
{
    public static class Visibility
    {
        /// <summary>
        /// Shared by the joins, splits and booleans in this class and the intersection filters in
        /// IsoVist2DWithVoids.
        /// </summary>
        public static readonly double Tolerance = Core.CompGeometry.Tolerance;


        private static Point3d[] TriangularRegionPts(Point3d pt, Curve segment, double length)
        {
            // Unit directions from pt toward each segment endpoint, scaled by length, give the far
            // corners of a wedge that passes through the segment and reaches length from pt; [0]
            // follows the start point and [1] the end.
            Vector3d startVector = new Vector3d(segment.PointAtStart) - new Vector3d(pt);
            Vector3d endVector = new Vector3d(segment.PointAtEnd) - new Vector3d(pt);
            startVector.Unitize();
            endVector.Unitize();

            Point3d startVectorPt = new Point3d(
                pt.X + (startVector.X * length),
                pt.Y + (startVector.Y * length),
                pt.Z + (startVector.Z * length)
            );
            Point3d endVectorPt = new Point3d(
                pt.X + (endVector.X * length),
                pt.Y + (endVector.Y * length),
                pt.Z + (endVector.Z * length)
            );

            return new Point3d[2] { startVectorPt, endVectorPt };
        }

        private static Curve TriangularRegion(Point3d pt, Point3d s, Point3d e)
        {
            // Three line edges pt to s to e to pt, joined into one closed triangle; only the first
            // joined curve is returned.
            Curve[] lineSegments = new LineCurve[3]
            {
                new LineCurve(pt, s),
                new LineCurve(s, e),
                new LineCurve(e, pt),
            };
            return Curve.JoinCurves(lineSegments, Tolerance)[0];
        }

        private static Brep TriangularBrepInfinite(Point3d pt, LineCurve segment, double length)
        {
            return TriangularBrepInfiniteAndPt(pt, segment, length).Item1;
        }

        private static Tuple<Brep, Point3d, Point3d> TriangularBrepInfiniteAndPt(Point3d pt, LineCurve segment, double length)
        {
            Point3d[] pts = TriangularRegionPts(pt, segment, length);
            // A triangular brep from pt and the two far corners, returned together with those
            // corners so callers can use them.
            return new Tuple<Brep, Point3d, Point3d>(Brep.CreateFromCornerPoints(pt, pts[0], pts[1], Tolerance), pts[0], pts[1]);
        }

        private static Brep ConeFromPolygon(Point3d pt, Curve curve)
        {
            // The cast requires every segment of curve to be a LineCurve; any other segment type
            // throws here.
            LineCurve[] segments = Array.ConvertAll(curve.DuplicateSegments(), segment => (LineCurve)segment);
            int polylines = segments.Length;
            Brep[] breps = new Brep[polylines];
            for (int i = 0; i < polylines; i++)
            {
                breps[i] = CompGeometry.TriangularBrep(pt, segments[i]);
            }
            // Joining the side triangles and capping planar holes closes the shape around its apex
            // at pt; only the first joined brep is kept.
            return Brep.JoinBreps(breps, Tolerance)[0].CapPlanarHoles(Tolerance);
        }

        private static Brep ConeFromPolygonInfiniteUncapped(LineCurve[] segments, Point3d pt, double length)
        {
            int polylines = segments.Length;
            Brep[] breps = new Brep[polylines];
            for (int i = 0; i < polylines; i++)
            {
                breps[i] = TriangularBrepInfinite(pt, segments[i], length);
            }
            return Brep.JoinBreps(breps, Tolerance)[0];
        }

        private static Tuple<Brep, Plane> ConeFromPolygonInfiniteUncappedAndPlane(Curve curve, Point3d pt, double length)
        {
            // segment smallest closest pts
            LineCurve[] segments = Array.ConvertAll(curve.DuplicateSegments(), segment => (LineCurve)segment);
            int lim = segments.Length;
            Brep[] breps = new Brep[lim];
            // Keyed by each wedge's far start corner, with the distance from pt to that segment's
            // start as value; two segments sharing a far start corner make Add throw.
            Dictionary<Point3d, double> closestDistSegments = new Dictionary<Point3d, double>();
            for (int i = 0; i < lim; i++)
            {
                Tuple<Brep, Point3d, Point3d> tupl = TriangularBrepInfiniteAndPt(pt, segments[i], length);
                breps[i] = tupl.Item1;
                double d = pt.DistanceTo(segments[i].PointAtStart);
                closestDistSegments.Add(tupl.Item2, d);
            }

            // (choose plane from | compute average plane) 3 closest segment pts not in the same
            List<KeyValuePair<Point3d, double>> myList = closestDistSegments.ToList();
            myList.Sort(
                delegate(KeyValuePair<Point3d, double> pair1, KeyValuePair<Point3d, double> pair2)
                {
                    return pair1.Value.CompareTo(pair2.Value);
                }
            );

            List<Point3d> closestPts = new List<Point3d>();
            foreach (KeyValuePair<Point3d, double> pair in myList)
            {
                closestPts.Add(pair.Key);
            }

            Plane plane;
            // With three or more segments the plane passes through the far start corners of the
            // three segments whose starts are nearest pt; otherwise it comes from the region
            // itself.
            if (closestPts.Count > 2)
            {
                plane = new Plane(closestPts[0], closestPts[1], closestPts[2]);
            }
            else
            {
                plane = CompGeometry.PlaneFromRegion(curve);
            }

            // make sure the plane's normal is pointing towards cone
            if (plane.DistanceTo(pt) > 0)
            {
                // Plane.DistanceTo is signed, so after this pt lies on the plane or on its
                // negative side.
                plane.Flip();
            }

            return new Tuple<Brep, Plane>(Brep.JoinBreps(breps, Tolerance)[0], plane);
        }

        // singular volume, isovists the outer perimeter
        private static Curve[] IsoVist2DWithVoids(Curve masterArea, Curve[] voidPolygons, Point3d pt)
        {
            Tuple<Rectangle3d, double> polygonBB = CompGeometry.PolygonBoundingBoxProperties(masterArea);
            double d = Visibility.Tolerance;
            // 1.1 times Item2 of the bounding-box properties, used as the ray length of every
            // wedge below.
            double boundingBoxMaxArea = 1.1 * polygonBB.Item2;
            Plane attractorSrfACPlane = CompGeometry.PlaneFromRegion(masterArea);
            Vector3d extrusionDir = attractorSrfACPlane.ZAxis;

            // MAIN COMPUTATION
            Curve[] visibleRegions = new Curve[0];

            List<Curve> obstructedPgonUnionParts = new List<Curve>();
            foreach (Curve segment in masterArea.DuplicateSegments())
            {
                Point3d s = segment.PointAtStart;
                Point3d e = segment.PointAtEnd;
                Point3d mid = new Point3d((s.X + e.X) / 2d, (s.Y + e.Y) / 2d, (s.Z + e.Z) / 2d);
                // A point lying on the segment makes its wedge collapse to a line, so such
                // segments are skipped.
                if (!CompGeometry.IsPtOnCurve(pt, segment))
                {
                    Curve midLine = new LineCurve(pt, mid);
                    List<Point3d> interPts = new List<Point3d>();
                    CurveIntersections interIpts = Intersection.CurveCurve(midLine, masterArea, d, d);
                    for (int i = 0; i < interIpts.Count; i++)
                    {
                        Point3d myPt = interIpts[i].PointA;
                        // Keeps only crossings whose two reported points agree within tolerance,
                        // so each counted event is a point hit on masterArea.
                        if (myPt.DistanceTo(interIpts[i].PointB) < d)
                        {
                            interPts.Add(myPt);
                        }
                    }
                    // The sightline normally meets the boundary at the midpoint itself, so a
                    // second hit means the line also touches the boundary elsewhere; only such
                    // segments get a hidden wedge.
                    if (interPts.Count > 1)
                    {
                        Point3d[] points = TriangularRegionPts(pt, segment, boundingBoxMaxArea);
                        Curve unconstrictedRegion = TriangularRegion(pt, points[0], points[1]);
                        Surface attractorSrf = Surface.CreateExtrusion(segment, extrusionDir);
                        // Splitting by the segment extruded along the plane normal cuts the wedge
                        // where it passes through the segment.
                        Curve[] clippedRegions = unconstrictedRegion.Split(attractorSrf, d, d);
                        if (clippedRegions.Length > 0)
                        {
                            foreach (Curve constrictedRegion in clippedRegions)
                            {
                                constrictedRegion.ClosestPoint(pt, out double t);
                                // The piece touching pt is the near side; the first piece farther
                                // than tolerance from pt is the part beyond the segment, closed
                                // with a straight edge between its ends and taken as hidden.
                                if (pt.DistanceTo(constrictedRegion.PointAt(t)) > d)
                                {
                                    obstructedPgonUnionParts.AddRange(Curve.JoinCurves(
                                        new Curve[]
                                        {
                                        constrictedRegion,
                                        new LineCurve(constrictedRegion.PointAtStart, constrictedRegion.PointAtEnd)
                                        }, d));
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (obstructedPgonUnionParts.Count > 0)
            {
                List<Curve> obstructedPgonUnionPartsValid = new List<Curve>();
                foreach (Curve crv in obstructedPgonUnionParts)
                {
                    if (crv.IsValid)
                    {
                        obstructedPgonUnionPartsValid.Add(crv);
                    }
                }

                // If the union yields nothing, the valid pieces themselves are passed to the
                // difference instead.
                Curve[] obstructedUnion = Curve.CreateBooleanUnion(obstructedPgonUnionPartsValid, d);
                if (obstructedUnion.Length > 0)
                {
                    visibleRegions = Core.CompGeometry.DifferenceRegionRegion(new Curve[1] { masterArea }, obstructedUnion, attractorSrfACPlane, 0);
                }
                else
                {
                    visibleRegions = Core.CompGeometry.DifferenceRegionRegion(new Curve[1] { masterArea }, obstructedPgonUnionPartsValid.ToArray(), attractorSrfACPlane, 0);
                }
            }
            else
            {
                // No hidden wedge means the whole polygon is visible from pt.
                visibleRegions = new Curve[1] { masterArea };
            }

            // BOUNDARY CHANGES
            List<Curve> voidPolygonsUnionParts = new List<Curve>();
            List<Curve> projectedVoidPolygonsUnionParts = new List<Curve>();
            if (voidPolygons.Length > 0)
            {
                foreach (Curve voidPolygon in voidPolygons)
                {
                    List<Curve> unionParts = new List<Curve>();

                    foreach (LineCurve segment in voidPolygon.DuplicateSegments())
                    {
                        // Wedges through each void segment cover the void, everything beyond it
                        // and the ground between pt and the void; their union per void is that
                        // void's whole shadow.
                        Point3d[] points = TriangularRegionPts(pt, segment, boundingBoxMaxArea);
                        Curve simpleRegion = TriangularRegion(pt, points[0], points[1]);
                        try
                        {
                            // Only a thrown exception matters here: a triangle whose area
                            // computation throws is dropped instead of aborting the isovist.
                            _ = AreaMassProperties.Compute(simpleRegion).Area;
                            unionParts.Add(simpleRegion);
                        }
                        catch { }
                    }

                    voidPolygonsUnionParts.AddRange(
                        Curve.CreateBooleanUnion(unionParts, d)
                        );
                }

                Curve[] voidsUnion = Curve.CreateBooleanUnion(voidPolygonsUnionParts, d);
                if (voidsUnion.Length == 0)
                {
                    // An empty union falls back to the unmerged shadows.
                    voidsUnion = voidPolygonsUnionParts.ToArray();
                }

                foreach (Curve voidPolygon in voidPolygons)
                {
                    foreach (LineCurve segment in voidPolygon.DuplicateSegments())
                    {
                        Point3d mid = segment.PointAtNormalizedLength(0.5);
                        Curve midLine = new LineCurve(pt, mid);
                        CurveIntersections interIpts = Intersection.CurveCurve(midLine, voidPolygon, d, d);
                        List<Point3d> interPts = new List<Point3d>();
                        for (int i = 0; i < interIpts.Count; i++)
                        {
                            Point3d myPt = interIpts[i].PointA;
                            if (myPt.DistanceTo(interIpts[i].PointB) < d)
                            {
                                interPts.Add(myPt);
                            }
                        }
                        // A single hit means the sightline reaches the segment's midpoint without
                        // crossing the void first, so the segment faces pt; the plain triangle pt,
                        // start, end restores the visible ground in front of that face.
                        if (interPts.Count == 1)
                        {
                            Curve simpleRegion = TriangularRegion(pt, segment.PointAtStart, segment.PointAtEnd);
                            try
                            {
                                double simpleArea = AreaMassProperties.Compute(simpleRegion).Area;
                                projectedVoidPolygonsUnionParts.Add(simpleRegion);
                            }
                            catch { }
                        }
                    }
                }

                // The polygon minus all void shadows, which lacks the ground in front of each void
                // until the facing triangles are united back in below.
                Curve[] voidsDifferenceRegion = Core.CompGeometry.DifferenceRegionRegion(new Curve[1] { masterArea }, voidsUnion, attractorSrfACPlane, 0);

                Curve[] projectedVoidsUnion = Curve.CreateBooleanUnion(projectedVoidPolygonsUnionParts, d);
                List<Curve> both = projectedVoidsUnion.ToList();
                both.AddRange(voidsDifferenceRegion);
                Curve[] voidsPollutionRegions = Curve.CreateBooleanUnion(both, d);
                // Nothing left visible on either side leaves nothing to intersect.
                if (visibleRegions.Length == 0 || voidsPollutionRegions.Length == 0) return new Curve[0];
                // Only the first region of each result takes part.
                Curve[] final = Curve.CreateBooleanIntersection(visibleRegions[0], voidsPollutionRegions[0], d);
                int it = 100;
                // An empty intersection makes both regions simplified and intersected again with
                // tolerance growing from 100 to 5000 times d in steps of 100, up to 50 tries; the
                // result may still be empty.
                while (final.Length == 0 && it <= 5000)
                {
                    final = Curve.CreateBooleanIntersection(
                        visibleRegions[0].Simplify(CurveSimplifyOptions.All, it * d, it * d),
                        voidsPollutionRegions[0].Simplify(CurveSimplifyOptions.All, it * d, it * d),
                        it * d);
                    it += 100;
                }
                return final;
            }
            else
            {
                return visibleRegions;
            }
        }

        internal static Curve[] IsoVist2D(Curve masterArea, Point3d pt)
        {
            // An empty void array skips the void branch, so this returns the result of the
            // boundary step alone.
            return IsoVist2DWithVoids(masterArea, new Curve[0], pt);
        }

        internal static Curve[] IsoVist2D(Curve masterArea, Curve[] voidPolygons, Point3d pt)
        {
            return IsoVist2DWithVoids(masterArea, voidPolygons, pt);
        }
    }
}
