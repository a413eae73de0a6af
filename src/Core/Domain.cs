/*
 * Describes a design domain as allowed geometry (points, line segments and flat region curves in
 * the In arrays) minus excluded geometry (the Out arrays), and answers point queries against it.
 * The main constructor stores the arrays, then derives the centroid, the empty, planar and convex
 * flags and, for planar domains with in-regions, the master region, voids and plane, each step
 * reading only what earlier steps set. Containment tests the Out arrays before the In arrays, so
 * excluded geometry overrides allowed geometry. RandomPtAdvanced hands its sample to ClosestPt,
 * which keeps points already inside and otherwise moves them to the nearest in-geometry candidate
 * lying outside every Out field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Libra;
using Libra.GH_Integration;
using Rhino.Geometry;
using static Libra.Core.CompGeometry;
namespace Libra.Core
{
    public class Domain
    {
        /// <summary>
        /// Allowed isolated points; IsPtInside matches them with exact Point3d equality, with no
        /// tolerance.
        /// </summary>
        public Point3d[] PointsIn;
        /// <summary>
        /// Excluded points, matched by exact equality in IsPtInsideOutFields.
        /// </summary>
        public Point3d[] PointsOut;
        /// <summary>
        /// Allowed segments; each adds its midpoint to the centroid and its two endpoints to the
        /// bounding box.
        /// </summary>
        public LineCurve[] SegmentsIn;
        /// <summary>
        /// Excluded segments; a point lying on any of them is outside the domain even if it is also
        /// on an in-segment.
        /// </summary>
        public LineCurve[] SegmentsOut;
        public Curve[] FlatRegionsIn; //Region
        public Curve[] FlatRegionsOut; //Void
        /// <summary>
        /// Set only when the domain is planar and has at least one in-region; the empty constructor
        /// gives an empty PolyCurve and the main constructor otherwise leaves it null.
        /// </summary>
        public Curve masterRegion;
        /// <summary>
        /// Void curves returned together with the master region, set under the same condition as
        /// masterRegion.
        /// </summary>
        public Curve[] voidRegions;
        public Point3d centroid;
        /// <summary>
        /// Plane from CompGeometry.MasterRegionVoids; the planar region tests in IsPtInside,
        /// IsPtInsideOutFields and ClosestPt pass it, and it keeps its default value when no master
        /// region was computed.
        /// </summary>
        public Plane domainPlane;
        public bool isPlanar;
        public bool isEmpty;
        public bool isConvex;
        /// <summary>
        /// Shared tolerance; IsPtReachable treats a base and target closer than this as the same
        /// point.
        /// </summary>
        static readonly double Tolerance = (CompGeometry.Tolerance);

        // empty domain constructor
        public Domain()
        {
            // Zero-length arrays rather than null let every Length check and foreach in the class
            // run on an empty domain.
            PointsIn = new Point3d[0];
            PointsOut = new Point3d[0];
            SegmentsIn = new LineCurve[0];
            SegmentsOut = new LineCurve[0];
            FlatRegionsIn = new Curve[0];
            FlatRegionsOut = new Curve[0];
            masterRegion = new PolyCurve();
            voidRegions = new Curve[0];
            centroid = new Point3d();
            // bool values that restrict the checks by the internal functions
            isPlanar = true;
            isEmpty = true;
            isConvex = true;
        }

        /// <summary>
        /// The six arrays are stored by reference, not copied, so later changes to the caller's
        /// arrays show up here.
        /// </summary>
        public Domain(Point3d[] ptsIn, Point3d[] ptsOut, LineCurve[] segsIn, LineCurve[] segsOut, Curve[] flatRegsIn, Curve[] flatRegsOut, bool isClean=false)
        {
            PointsIn = ptsIn;
            PointsOut = ptsOut;
            SegmentsIn = segsIn;
            SegmentsOut = segsOut;
            FlatRegionsIn = flatRegsIn;
            FlatRegionsOut = flatRegsOut;
            
            if (!isClean)
            {
            }
             // DomainCentroid reads the In arrays, so it must run after they are assigned.
             centroid = DomainCentroid();
            // initial empty domain checks
            isEmpty = IsEmpty();
            isPlanar = IsPlanar();
            // IsConvex reads isEmpty and isPlanar, so those two assignments must stay before this
            // one.
            isConvex = IsConvex();
            // master region for planar domains
            if (isPlanar)
            {
                if (FlatRegionsIn.Length != 0)
                {
                    // In-regions and out-regions go to CompGeometry.MasterRegionVoids together;
                    // the tuple holds the master curve, the void curves and the plane, unpacked in
                    // that order.
                    Tuple<Curve, Curve[],Plane> masterRegions = MasterRegionVoids();
                    masterRegion = masterRegions.Item1;
                    voidRegions = masterRegions.Item2;
                    domainPlane = masterRegions.Item3;
                }
            }
            else
            {

            }
        }

        /// <summary>
        /// Takes the source's arrays and derived values instead of recomputing them, so no geometry
        /// check is rerun; the arrays are the same objects as in the source.
        /// </summary>
        internal Domain(Domain domain_to_copy)
        {
            PointsIn = domain_to_copy.PointsIn;
            PointsOut = domain_to_copy.PointsOut;
            SegmentsIn = domain_to_copy.SegmentsIn;
            SegmentsOut = domain_to_copy.SegmentsOut;
            FlatRegionsIn = domain_to_copy.FlatRegionsIn;
            FlatRegionsOut = domain_to_copy.FlatRegionsOut;
            centroid = domain_to_copy.centroid;
            // initial empty domain checks
            isEmpty = domain_to_copy.isEmpty;
            isPlanar = domain_to_copy.isPlanar;
            isConvex = domain_to_copy.isConvex;
            // master region for planar domains
            if (isPlanar)
            {
                // Mirrors the main constructor's condition, so masterRegion, voidRegions and
                // domainPlane are copied only where the source could have set them.
                if (FlatRegionsIn.Length != 0)
                {
                    masterRegion = domain_to_copy.masterRegion;
                    voidRegions = domain_to_copy.voidRegions;
                    domainPlane = domain_to_copy.domainPlane;
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// True only when all six arrays are empty; a domain holding just one excluded point is not
        /// empty.
        /// </summary>
        private bool IsEmpty()
        {
            if (PointsIn.Length == 0 && SegmentsIn.Length == 0 && FlatRegionsIn.Length == 0 && PointsOut.Length == 0 && SegmentsOut.Length == 0 && FlatRegionsOut.Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// In-regions must be coplanar with each other, then in-segment points and in-points must
        /// be planar together; the two groups are tested separately and out geometry is not
        /// considered.
        /// </summary>
        private bool IsPlanar()
        {
            var ptsCollect = new List<Point3d>();

            // Co-planar flat region check.
            if (FlatRegionsIn.Length != 0)
            {
                if (CompGeometry.IsCoplanar(FlatRegionsIn)) 
                {}
                else
                {
                    return false;
                }
            }

            // Co-Linear and Point cloud check.
            ptsCollect.AddRange(GH_Converter.ToPoints(SegmentsIn, false));
            ptsCollect.AddRange(PointsIn);
            if (CompGeometry.IsPlanar(ptsCollect.ToArray()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rule order: an empty domain counts as convex; any out-region makes it non-convex; a
        /// non-planar domain is non-convex; otherwise every in-region must pass
        /// CompGeometry.IsConvex. In-points, in-segments and out points or segments never change
        /// the result.
        /// </summary>
        private bool IsConvex()
        {
            if (!isEmpty)
            {
                if (FlatRegionsOut.Length == 0)
                {
                    if (isPlanar)
                    {
                        foreach (Curve flatRegion in FlatRegionsIn)
                        {
                            if (!CompGeometry.IsConvex(flatRegion))
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// In-regions come first in the concatenated array, followed by out-regions.
        /// </summary>
        private Tuple<Curve, Curve[],Plane> MasterRegionVoids()
        {
            Curve[] collectedRegions = CollectionRoutines.Concat(FlatRegionsIn, FlatRegionsOut);
            return CompGeometry.MasterRegionVoids(collectedRegions);
        }

        /// <summary>
        /// Exactly one in-point and nothing in any other array.
        /// </summary>
        internal bool IsPoint()
        {
            if (PointsIn.Length == 1 && PointsOut.Length == 0 && SegmentsIn.Length == 0 && SegmentsOut.Length == 0 && FlatRegionsIn.Length == 0 && FlatRegionsOut.Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true as soon as any excluded point (exact equality), segment or region contains
        /// the point; region tests pass true as their last argument, whereas ClosestPtOnOutBoundary
        /// passes false.
        /// </summary>
        internal bool IsPtInsideOutFields(Point3d pt)
        {
            if (PointsOut.Length != 0)
            {
                foreach (Point3d ptout in PointsOut)
                {
                    if (pt == ptout)
                    {
                        return true;
                    }
                }
            }

            if (SegmentsOut.Length != 0)
            {
                foreach (LineCurve segmentOut in SegmentsOut)
                {
                    if (CompGeometry.IsPtOnSegment(pt, segmentOut))
                    {
                        return true;
                    }
                }
            }

            if (FlatRegionsOut.Length != 0)
            {
                foreach (Curve flatRegionOut in FlatRegionsOut)
                {
                    // Planar domains use the overload that also takes domainPlane.
                    if (isPlanar)
                    {
                        if (CompGeometry.IsPtInsideRegion(pt, flatRegionOut, domainPlane, true))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (CompGeometry.IsPtInsideRegion(pt, flatRegionOut, true))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Both points must be inside (non-strict). Unless they coincide,
        /// CompGeometry.IntersectionLineDomain cuts the domain with the line from ptBase toward
        /// ptTarget, and the points count as reachable only if one resulting in-segment contains
        /// both.
        /// </summary>
        internal bool IsPtReachable(Point3d ptBase, Point3d ptTarget)
        {
            if (IsPtInside(ptBase, false) && IsPtInside(ptTarget, false))
            {
                // Co-linear check
                if (ptBase.DistanceTo(ptTarget) < Tolerance)
                {
                    return true;
                }
                // Line(start, vector) with vector ptTarget - ptBase gives a line that ends exactly
                // at ptTarget.
                Domain localVectorField = CompGeometry.IntersectionLineDomain(this, new Line(ptBase, ptTarget - ptBase));
                foreach (LineCurve localSegment in localVectorField.SegmentsIn)
                {
                    if (CompGeometry.IsPtOnSegment(ptBase, localSegment) && CompGeometry.IsPtOnSegment(ptTarget, localSegment))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies only when the domain holds in-segments and no points or regions; SegmentsOut is
        /// not examined.
        /// </summary>
        internal bool IsLinear()
        {
            if (PointsIn.Length == 0 && PointsOut.Length == 0 && SegmentsIn.Length != 0 && FlatRegionsIn.Length == 0 && FlatRegionsOut.Length == 0)
            {
                if (SegmentsIn.Length == 1)
                {
                    return true;
                }
                // Check for co-linear segments
                // calculate collection vector of the first domain segment
                Vector3d curveVector = SegmentsIn[0].PointAtEnd - SegmentsIn[0].PointAtStart;
                // Each later segment's direction vector is compared to the first one's; positions
                // are not compared, so segments sharing a direction but lying apart still count as
                // linear.
                for (int i = 1; i < SegmentsIn.Length; i++)
                {
                    Vector3d localVector = SegmentsIn[i].PointAtEnd - SegmentsIn[i].PointAtStart;
                    // check angle of local vector with collection vector
                    double angle = Math.Abs(CompGeometry.AngleVecDot(curveVector, localVector));
                    // The absolute value from AngleVecDot must stay within 0.001 for every
                    // segment, or the domain is not linear.
                    if (angle > 0.001)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// For a planar domain with out-regions, finds the first out-region containing the point
        /// (non-strict test) and returns the closest point on it; in every other case the input
        /// point comes back unchanged.
        /// </summary>
        internal Point3d ClosestPtOnOutBoundary(Point3d pt)
        {
            //clamped point for void case
            if (isPlanar && FlatRegionsOut.Length != 0)
            {
                // Placeholder; the IsValid check below tells a matched region apart from this
                // empty LineCurve.
                Curve boundaryRegion = new LineCurve();
                // finding where the given point is inside a void curves.
                foreach (var curve in FlatRegionsOut)
                {
                    //isinside conventional containment is examined because input is use to evaluate the tensegrity itself
                    if (CompGeometry.IsPtInsideRegion(pt, curve, false))
                    {
                        boundaryRegion = curve;
                        break;
                    }
                }

                if (boundaryRegion.IsValid)
                {
                    return CompGeometry.ClosestPtToRegion(pt, boundaryRegion, false);
                }
                return pt;
            }
            else if (!isPlanar)
            {

            }
            return pt;
        }

        /// <summary>
        /// Same search as ClosestPtOnOutBoundary but over in-regions, and without requiring a
        /// planar domain.
        /// </summary>
        internal Point3d ClosestPtOnBoundary(Point3d pt)
        {
            if (FlatRegionsIn.Length != 0)
            {
                Curve boundaryRegion = new LineCurve();
                // finding where the given point is inside a void curves.
                foreach (var curve in FlatRegionsIn)
                {
                    //isinside conventional containment is examined because input is use to evaluate the tensegrity itself
                    if (CompGeometry.IsPtInsideRegion(pt, curve, false))
                    {
                        boundaryRegion = curve;
                        break;
                    }
                }

                if (boundaryRegion.IsValid)
                {
                    return CompGeometry.ClosestPtToRegion(pt, boundaryRegion, false);
                }
                return pt;
            }
            else
            {
                return pt;
            }
        }

        /// <summary>
        /// uvw needs at least two entries for planar domains and three otherwise.
        /// </summary>
        internal Point3d UVWtoPoint3d(double[] uvw, bool planar)
        {
            if (planar)
            {
                return PtAtParam(uvw[0], uvw[1]);
            }
            else
            {
                return PtAtParam(uvw[0], uvw[1], uvw[2]);
            }
        }

        /// <summary>
        /// Uses the first in-region; any exception there, such as from an empty FlatRegionsIn,
        /// falls back to the point at normalized length U on the first in-segment, with V ignored.
        /// If SegmentsIn is also empty, the fallback's exception escapes.
        /// </summary>
        internal Point3d PtAtParam(double U, double V)
        {
            try
            {
                return CompGeometry.PtAtParam(FlatRegionsIn[0], U, V);
            }
            catch
            {
                return SegmentsIn[0].PointAtNormalizedLength(U);
            }
        }

        /// <summary>
        /// For planar domains W is ignored and the two-parameter overload is used.
        /// </summary>
        internal Point3d PtAtParam(double U, double V, double W)
        {
            if (isPlanar)
            {
                return PtAtParam(U, V);
            }
            else
            {
                return new Point3d();
            }
        }

        /// <summary>
        /// Picks the first matching case: a single in-point, linear in-segments, any in-regions,
        /// then a mix of in-points and in-segments. Segments and regions are chosen uniformly by
        /// index, not weighted by length or area.
        /// </summary>
        internal Point3d RandomPtAdvanced(Random random)
        {
            if (!isEmpty)
            {
                Point3d ptRandom;
                ptRandom = new Point3d();
                if (isPlanar)
                {
                    if (IsPoint())
                    {
                        ptRandom = PointsIn[0];
                    }
                    else if (IsLinear())
                    {
                        int rndNumber = random.Next(0, SegmentsIn.Length);
                        ptRandom = CompGeometry.RandomPtOnSeg(SegmentsIn[rndNumber], random);
                    }
                    else if (FlatRegionsIn.Length != 0)
                    {
                        int rndNumber = random.Next(0, FlatRegionsIn.Length);
                        ptRandom = CompGeometry.RandomPtInFlatRegion(FlatRegionsIn[rndNumber], random);
                    }
                    else
                    {
                        // Several in-points or in-segments: one of them is drawn, then a point on it.
                        int rndNumber = random.Next(0, PointsIn.Length + SegmentsIn.Length);
                        // Example: 2 in-points and 3 in-segments give indices 0 to 4; 0 and 1
                        // return PointsIn[0] or PointsIn[1], while 3 returns a point on
                        // SegmentsIn[1].
                        ptRandom = rndNumber < PointsIn.Length ? PointsIn[rndNumber] : CompGeometry.RandomPtOnSeg(SegmentsIn[rndNumber - PointsIn.Length], random);
                    }
                }
                else
                {

                }

                // verify that random point is inside the given curve
                return ClosestPt(ptRandom);
            }
            else
            {
                // An empty domain yields the default point at the origin.
                return new Point3d();
            }
        }

        /// <summary>
        /// Gathers one sample per in-element: each in-point, each in-segment's midpoint and each
        /// in-region's area centroid, so a long segment or a large region weighs no more than a
        /// single point. Out geometry is ignored.
        /// </summary>
        internal Point3d DomainCentroid()
        {
            //method that considers all given types of geometry that are not considered in the Rhino Area Mass Properties methods
            List<Point3d> ptCollect = new List<Point3d>();
            // special case
            ptCollect.AddRange(PointsIn.ToArray());
            // check case Edges
            foreach (LineCurve domainNode in SegmentsIn)
            {
                ptCollect.Add(domainNode.PointAtNormalizedLength(0.5));
            }
            // check case Faces
            foreach (Curve flatRegion in FlatRegionsIn)
            {
                ptCollect.Add(AreaMassProperties.Compute(flatRegion).Centroid);
            }
            //return Centroid
            return CompGeometry.CentroidPts(ptCollect.ToArray());
        }

        /// <summary>
        /// Box around in-points, in-segment endpoints and the points GH_Converter extracts from
        /// in-regions; out geometry is ignored.
        /// </summary>
        internal BoundingBox BoundingBox()
        {
            List<Point3d> ptCollect = new List<Point3d>();
            if (PointsIn.Length != 0)
            {
                foreach (Point3d nodeIn in PointsIn)
                {
                    ptCollect.Add(nodeIn);
                }
            }

            if (SegmentsIn.Length != 0)
            {
                foreach (LineCurve segmentIn in SegmentsIn)
                {
                    ptCollect.Add(segmentIn.PointAtStart);
                    ptCollect.Add(segmentIn.PointAtEnd);

                }
            }

            if (FlatRegionsIn.Length != 0)
            {
                foreach (Curve submeshIn in FlatRegionsIn)
                {
                    ptCollect.AddRange(GH_Converter.ToPoints(submeshIn, false));
                }
            }
            return new BoundingBox(ptCollect);
        }

        /// <summary>
        /// Pairs the box with its diagonal length; a box from (0,0,0) to (3,4,0) gives 5.
        /// </summary>
        internal Tuple<BoundingBox,double>DomainBoundingBoxProperties()
        {
            BoundingBox bbox = BoundingBox();
            return new Tuple<BoundingBox, double>(bbox, bbox.Min.DistanceTo(bbox.Max));
        }
        // method checks if point belongs inside domain in a strict form
        // if flag is false (subdomain containment should check for coincidence)
        // if flag is true it should consider only full inside
        public bool IsPtInside(Point3d pt, bool strict)
        {
            // Checks run in order: emptiness, then the out fields, then points, segments and
            // regions, so a point on both an in-segment and an out-segment is outside.
            if (isEmpty)
            {
                return false;
            }

            if (IsPtInsideOutFields(pt))
            {
                return false;
            }

            if (PointsIn.Length != 0)
            {
                foreach (Point3d ptIn in PointsIn)
                {
                    // Exact equality, so a point off by rounding error does not match.
                    if (pt == ptIn)
                    {
                        return true;
                    }
                }
            }
            if (SegmentsIn.Length != 0)
            {
                foreach (LineCurve segmentIn in SegmentsIn)
                {
                    if (CompGeometry.IsPtOnSegment(pt, segmentIn))
                    {
                        return true;
                    }
                }
            }
            if (FlatRegionsIn.Length != 0)
            {
                foreach (Curve regionIn in FlatRegionsIn)
                {
                    if (isPlanar)
                    {
                        // strict reaches only the region tests; points and segments ignore it.
                        if (CompGeometry.IsPtInsideRegion(pt, regionIn, domainPlane, strict))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (CompGeometry.IsPtInsideRegion(pt, regionIn, strict))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        // method determines the closest point that belongs to the inModel field
        // that is evaluates feasibility (not in outModel field)
        public Point3d ClosestPt(Point3d pt)
        {
            // Points already inside, and every point of an empty domain, come back unchanged.
            if (IsPtInside(pt, false))
            {
                return pt;
            }
            else if (isEmpty)
            {
                return pt;
            }

            // Keyed by distance, so Values run from nearest to farthest; writing through the
            // indexer means a later candidate at exactly the same distance replaces an earlier
            // one. Example: a segment candidate at 2.0 and a region candidate at 2.0 leave only
            // the region's point.
            SortedList<double, Point3d> ClosestPtRail = new SortedList<double, Point3d>();
            if (PointsIn.Length != 0)
            {
                // Only the nearest in-point becomes a candidate, not every in-point.
                Point3d ptClosest = CompGeometry.ClosestPtOnPtCloud(pt, PointsIn);
                ClosestPtRail[pt.DistanceTo(ptClosest)] = ptClosest;
            }
            if (SegmentsIn.Length != 0)
            {
                foreach (Curve segmentIn in SegmentsIn)
                {
                    double param;
                    segmentIn.ClosestPoint(pt, out param);
                    Point3d localpoint = segmentIn.PointAt(param);
                    ClosestPtRail[pt.DistanceTo(localpoint)] = localpoint;
                }
            }
            if (FlatRegionsIn.Length != 0)
            {
                foreach (Curve regionIn in FlatRegionsIn)
                {
                    Point3d localClosestPt;
                    if (isPlanar)
                    {
                        // Region candidates pass true as the last argument, whereas
                        // ClosestPtOnBoundary passes false.
                        localClosestPt = CompGeometry.ClosestPtToRegion(pt, regionIn, domainPlane,true);
                    }
                    else
                    {
                        localClosestPt = CompGeometry.ClosestPtToRegion(pt, regionIn, true);
                    }
                    ClosestPtRail[pt.DistanceTo(localClosestPt)] = localClosestPt;
                }
            }
            if (ClosestPtRail.Values == null)
            {
                return new Point3d();
            }
            // The first candidate outside every out field wins; if all are excluded, the origin is
            // returned.
            foreach (var item in ClosestPtRail.Values)
            {
                //check if closest point fit inside the outer domain, if not pick next closest point
                if (!IsPtInsideOutFields(item))
                {
                    return item;
                }
            }
            return new Point3d();
        }

        // for debugging purposes
        public override string ToString()
        {
            // Reports the empty flag and the length of each of the six arrays, one per line.
            return "Is Domain Empty: " + isEmpty + " " +
                "\nPointsIn: " + PointsIn.Length +
                " \nPointsOut: " + PointsOut.Length +
                " \nSegmentsIn: " + SegmentsIn.Length +
                " \nSegmentsOut: " + SegmentsOut.Length +
                " \nFlatRegionsIn: " + FlatRegionsIn.Length +
                " \nFlatRegionsOut: " + FlatRegionsOut.Length;
        }
    }
}
