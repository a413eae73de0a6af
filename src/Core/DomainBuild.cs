/*
 * Computes, for a force set, the region (a Domain) where a new node may be placed, and picks the
 * rule by EntropyRate. Converge intersects the lines of action of two forces. Stagnate keeps the
 * part of a force line that lies inside the design domain and holds its point. Diverge uses the
 * whole design domain or the regions visible from the force points. SimplifiedDomain stores the
 * stagnate and diverge results in forceSet.EntropyRateDomain, and EntropyDomain stores every
 * result there; the Construct* builders then read that stored value back, or build and cache
 * visibility domains on the points, so one of them must run before ConstructDomain for stagnation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Libra.Core
{
    public static class DomainBuild
    {
        /// <summary>
        /// Shared geometric tolerance taken from CompGeometry. It is used for curve joins and
        /// Boolean region operations, and to decide whether a minimum distance is large enough to
        /// draw.
        /// </summary>
        internal static readonly double Tolerance = CompGeometry.Tolerance;

        /// <summary>
        /// Entry point that returns the base domain for the chosen rate. Only the stagnate and
        /// diverge branches write forceSet.EntropyRateDomain, and stagnate writes it only when the
        /// result is not empty; the converge branch leaves it untouched. A rate matching no case
        /// gives an empty Domain.
        /// </summary>
        public static Domain SimplifiedDomain(this ModelWithDomain model, ForceSet forceSet, EntropyRate eR)
        {
            switch (eR)
            {
                case EntropyRate.Converge:
                    return ConvergenceDomain_Simplified(model, forceSet);
                case EntropyRate.Stagnate:
                    return StagnationDomain_Simplified(forceSet);
                case EntropyRate.Diverge:
                    return DivergenceDomain_Simplified(forceSet);
                default:
                    return new Domain();
            }
        }

        /// <summary>
        /// Like SimplifiedDomain but with no reachability test on the convergence point. It always
        /// overwrites forceSet.EntropyRateDomain, with an empty Domain when the rate matches no
        /// case. Call it before ConstructDomain, whose stagnation builders read the stored value.
        /// </summary>
        internal static void EntropyDomain(this ForceSet forceSet, EntropyRate eR)
        {
            Domain domain = new Domain();

            switch (eR)
            {
                case EntropyRate.Converge:
                    domain = forceSet.EntropyConvergenceDomain();
                    break;
                case EntropyRate.Stagnate:
                    domain = forceSet.EntropyStagnationDomain();
                    break;
                case EntropyRate.Diverge:
                    domain = forceSet.EntropyDivergenceDomain();
                    break;
                default:
                    break;
            }
            forceSet.EntropyRateDomain = domain;
        }

        /// <summary>
        /// Second stage, which turns the stored or rebuilt per-point data into the constructed
        /// domain for the rate. Stagnation results depend on forceSet.EntropyRateDomain having been
        /// set earlier. Divergence results may build and cache point visibility domains as a side
        /// effect.
        /// </summary>
        internal static Domain ConstructDomain(this ForceSet forceSet, EntropyRate eR)
        {
            switch (eR)
            {
                case EntropyRate.Converge:
                    return forceSet.ConstructConvergenceDomain();
                case EntropyRate.Stagnate:
                    return forceSet.ConstructStagnationDomain();
                case EntropyRate.Diverge:
                    return forceSet.ConstructDivergenceDomain();
                default:
                    return new Domain();
            }
        }

        /// <summary>
        /// Intersects the rule domain with each constraint in turn, so the result ends up empty as
        /// soon as any step finds no overlap. An empty rule domain short-circuits to a fresh empty
        /// Domain, and with no constraints the rule domain is returned unchanged.
        /// </summary>
        private static Domain FeasibilityDomain(Domain RuleDomain, Domain[] ConstrainingDomains)
        {
            if (RuleDomain.isEmpty) return new Domain();
            if (ConstrainingDomains.Length == 0) return RuleDomain;
            else
            {
                Domain tempDom = RuleDomain;
                foreach (var item in ConstrainingDomains)
                {
                    tempDom = CompGeometry.IntersectionDomainDomain(tempDom, item);
                }
                return tempDom;
            }
        }

        /// <summary>
        /// Wraps the constructed domain for the rate in an array, and gives a zero-length array
        /// when that domain is empty. Passed to FeasibilityDomain, a zero-length array leaves the
        /// rule domain unchanged.
        /// </summary>
        private static Domain[] Constraints(ForceSet forceSet, EntropyRate eR)
        {
            Domain constraint = forceSet.ConstructDomain(eR);
            if (!constraint.isEmpty) return new Domain[] { constraint };
            else return new Domain[0];
        }

        /// <summary>
        /// Accepts the convergence point only if it can be reached from both force points inside
        /// the model's design domain; otherwise it returns an empty Domain. Only PointsIn[0] is
        /// tested, which is the single point that EntropyConvergenceDomain2F_InbetweenCentral puts
        /// there.
        /// </summary>
        private static Domain ConvergenceDomain_Simplified(ModelWithDomain model, ForceSet forceSet)
        {
            Domain ConvergenceDomain = forceSet.EntropyConvergenceDomain();

            if (!ConvergenceDomain.isEmpty)
            {
                Point3d FirstPoint = ConvergenceDomain.PointsIn[0];
                if (model.Designdomain.IsPtReachable(forceSet.Point1.Coord, FirstPoint) && model.Designdomain.IsPtReachable(forceSet.Point2.Coord, FirstPoint))
                {
                    return ConvergenceDomain;
                }
            }

            return new Domain();
        }

        #region Convergence
        /// <summary>
        /// Only a binomial force set in the Inbetween or Central configuration can converge. Every
        /// other type and configuration, Peripheral included, yields an empty Domain.
        /// </summary>
        private static Domain EntropyConvergenceDomain(this ForceSet forceSet)
        {
            switch (forceSet.Configuration)
            {
                case TopologicalConfiguration.Inbetween:
                    switch (forceSet.Type)
                    {
                        case ForceSetType.Monomial:
                            return new Domain();
                        case ForceSetType.Binomial:
                            return forceSet.EntropyConvergenceDomain2F_InbetweenCentral();
                        case ForceSetType.Trinomial:
                        default:
                            return new Domain();
                    }
                case TopologicalConfiguration.Peripheral:
                    return new Domain();
                case TopologicalConfiguration.Central:
                    switch (forceSet.Type)
                    {
                        case ForceSetType.Monomial:
                            return new Domain();
                        case ForceSetType.Binomial:
                            return forceSet.EntropyConvergenceDomain2F_InbetweenCentral();
                        case ForceSetType.Trinomial:
                        default:
                            return new Domain();
                    }
                default:
                    return new Domain();
            }
        }

        /// <summary>
        /// Returns a one-point domain holding the meeting point of the two force lines. It returns
        /// an empty Domain when the forces are parallel or when the point lies outside
        /// forceSet.DesignDomain.
        /// </summary>
        private static Domain EntropyConvergenceDomain2F_InbetweenCentral(this ForceSet forceSet)
        {
            Point3d interPt;

            if (forceSet.Convergence2F_InbetweenCentral(out interPt))
            {
                if (forceSet.DesignDomain.IsPtInside(interPt, false))
                {
                    Domain SinglePointDomain = new Domain(new Point3d[] { interPt }, new Point3d[0],
                    new LineCurve[0], new LineCurve[0],
                    new Curve[0], new Curve[0], true);
                    return SinglePointDomain;
                }
            }

            return new Domain();
        }

        /// <summary>
        /// Finds where the line pt1 + t·f1 meets the line pt2 + s·f2. With p = pt2 − pt1, the size
        /// of t is |f2 × p| / |f2 × f1|, and t is positive when f2 × p points the same way as f2 ×
        /// f1. Example: pt1 = (0,0,0), f1 = (1,0,0), pt2 = (2,1,0), f2 = (0,1,0) give p = (2,1,0),
        /// f2 × p = (0,0,−2) and f2 × f1 = (0,0,−1). So t = 2/1 = 2, the dot product is positive,
        /// and interPt = (2,0,0), which lies on both lines.
        /// </summary>
        private static bool Convergence2F_InbetweenCentral(this ForceSet forceSet, out Point3d interPt)
        {
            interPt = new Point3d();

            Point3d pt1 = forceSet.Point1.Coord;
            Vector3d f1 = forceSet.Force1.Direction;
            Vector3d f2 = forceSet.Force2.Direction;

            Vector3d pVec = forceSet.Point2.Coord - pt1;

            Vector3d f1Xp = CompGeometry.VecCrossProd(f2, pVec);
            // Both magnitudes are read before the vectors are unitized below, because the ratio
            // needs the original lengths.
            double f1Xp_mag = f1Xp.Length;

            Vector3d f1Xf2 = CompGeometry.VecCrossProd(f2, f1);
            double f1Xf2_mag = f1Xf2.Length;

            // Zero for f2 x f1 means the forces are parallel, with no single meeting point. Zero
            // for f2 x p means pt1 already lies on the line of force 2, so the lines meet there.
            if (f1Xf2_mag == 0)
            {
                return false;
                // no solution
            }
            else
            {
                // The unitized copies serve only the sign test. When f2 × p is zero the
                // translation below is zero as well, so the outcome of the test does not matter.
                f1Xp.Unitize();
                f1Xf2.Unitize();

                // f1 is used at its own length, not unit length, because the ratio is the line
                // parameter counted in multiples of f1.
                Vector3d translationVector = (f1Xp_mag / f1Xf2_mag) * f1;

                if (CompGeometry.VecDotProd(f1Xp, f1Xf2) >= 0)
                {
                    interPt = pt1 + translationVector;
                }
                else
                {
                    interPt = pt1 - translationVector;
                }

                return true;
            }
        }
        #endregion

        #region Construct Domains : Convergence
        /// <summary>
        /// Mirrors EntropyConvergenceDomain: only binomial sets in the Inbetween or Central
        /// configuration produce a result.
        /// </summary>
        private static Domain ConstructConvergenceDomain(this ForceSet forceSet)
        {
            switch (forceSet.Configuration)
            {
                case TopologicalConfiguration.Inbetween:
                case TopologicalConfiguration.Central:
                    if (forceSet.Type == ForceSetType.Binomial)
                    {
                        return forceSet.ConstructConvergenceDomain2F_InbetweenCentral();
                    }
                    return new Domain();
                case TopologicalConfiguration.Peripheral:
                default:
                    return new Domain();
            }
        }

        /// <summary>
        /// Returns, instead of a single meeting point, the two pieces of force line that lie inside
        /// the design domain and pass through their own force points, but only when those two
        /// pieces intersect. The design domain cuts each line into segments, and the first segment
        /// holding its point is kept.
        /// </summary>
        private static Domain ConstructConvergenceDomain2F_InbetweenCentral(this ForceSet forceSet)
        {
            Domain designDomain = forceSet.DesignDomain;
            Point3d pt1 = forceSet.Point1.Coord;
            Point3d pt2 = forceSet.Point2.Coord;

            Domain lineDomain1 = CompGeometry.IntersectionLineDomain(designDomain, new Line(pt1, forceSet.Force1.Direction));
            Domain lineDomain2 = CompGeometry.IntersectionLineDomain(designDomain, new Line(pt2, forceSet.Force2.Direction));

            // A default LineCurve is not valid, so the IsValid test below fails when no segment
            // holds the point.
            LineCurve seg1 = new LineCurve();
            LineCurve seg2 = new LineCurve();

            foreach (LineCurve item in lineDomain1.SegmentsIn)
            {
                if (CompGeometry.IsPtOnSegment(pt1, item)) { seg1 = item; break; }
            }

            foreach (LineCurve item in lineDomain2.SegmentsIn)
            {
                if (CompGeometry.IsPtOnSegment(pt2, item)) { seg2 = item; break; }
            }

            // Only the boolean Item1 of the segment-segment intersection is checked here; any
            // other part of the result is ignored.
            if (seg1.IsValid && seg2.IsValid && CompGeometry.IntersectionSegmentSegment(seg1, seg2).Item1)
            {
                Domain SegmentsDomain = new Domain(new Point3d[0], new Point3d[0],
                    new LineCurve[] { seg1, seg2 }, new LineCurve[0],
                    new Curve[0], new Curve[0], true);
                return SegmentsDomain;
            }

            return new Domain();
        }
        #endregion

        #region Stagnation
        /// <summary>
        /// Stores the stagnation segment on forceSet.EntropyRateDomain only when one was found, so
        /// a domain stored earlier survives a failed attempt.
        /// </summary>
        private static Domain StagnationDomain_Simplified(ForceSet forceSet)
        {
            Domain StagnationDomain = forceSet.EntropyStagnationDomain();
            if (!StagnationDomain.isEmpty)
            {
                forceSet.EntropyRateDomain = StagnationDomain;
                return StagnationDomain;
            }
            return new Domain();
        }

        /// <summary>
        /// Monomial sets and binomial Inbetween or Central sets use the line of force 1 through
        /// Point1. Binomial Peripheral sets use a line through Point2 built from both points, N1
        /// and force 2. Trinomial and unmatched types give an empty Domain.
        /// </summary>
        private static Domain EntropyStagnationDomain(this ForceSet forceSet)
        {
            switch (forceSet.Type)
            {
                case ForceSetType.Monomial:
                    return forceSet.EntropyStagnationDomain1F();

                case ForceSetType.Binomial:
                    switch (forceSet.Configuration)
                    {
                        case TopologicalConfiguration.Inbetween:
                            return forceSet.EntropyStagnationDomain2F_InbetweenCentral();
                        case TopologicalConfiguration.Peripheral:
                            return forceSet.EntropyStagnationDomain2F_Peripheral();
                        case TopologicalConfiguration.Central:
                            return forceSet.EntropyStagnationDomain2F_InbetweenCentral();
                        default:
                            return new Domain();
                    }
                case ForceSetType.Trinomial:
                    switch (forceSet.Configuration)
                    {
                        case TopologicalConfiguration.Inbetween:
                        case TopologicalConfiguration.Peripheral:
                        case TopologicalConfiguration.Central:
                        default:
                            return new Domain();
                    }
                default:
                    return new Domain();
            }
        }

        /// <summary>
        /// Wraps the segment from Stagnation1F in a domain, reversing it when needed so that its
        /// start is the end nearer Point1.
        /// </summary>
        private static Domain EntropyStagnationDomain1F(this ForceSet forceSet)
        {
            bool isValid = forceSet.Stagnation1F(out LineCurve ptContainingSeg);

            if (isValid)
            {
                // Example: for a segment from (10,0,0) to (0,0,0) with Point1 at (2,0,0), the
                // start is 8 away and the end is 2 away. The segment is therefore reversed to run
                // from (0,0,0) to (10,0,0).
                if (ptContainingSeg.PointAtStart.DistanceTo(forceSet.Point1.Coord) > ptContainingSeg.PointAtEnd.DistanceTo(forceSet.Point1.Coord))
                {
                    ptContainingSeg.Reverse();
                }

                Domain StagnationDomain = new Domain(new Point3d[0], new Point3d[0],
               new LineCurve[] { ptContainingSeg }, new LineCurve[0],
               new Curve[0], new Curve[0], true);
                return StagnationDomain;
            }

            return new Domain();
        }

        /// <summary>
        /// A binomial set in these configurations ignores force 2 and Point2 here and reuses the
        /// single-force segment through Point1.
        /// </summary>
        private static Domain EntropyStagnationDomain2F_InbetweenCentral(this ForceSet forceSet)
        {
            return forceSet.EntropyStagnationDomain1F();
        }

        /// <summary>
        /// Works like EntropyStagnationDomain1F, but the segment comes from Stagnation2F_Peripheral
        /// and is oriented so its start is the end nearer Point2.
        /// </summary>
        private static Domain EntropyStagnationDomain2F_Peripheral(this ForceSet forceSet)
        {
            bool isValid = forceSet.Stagnation2F_Peripheral(out LineCurve ptContainingSeg);

            if (isValid)
            {
                if (ptContainingSeg.PointAtStart.DistanceTo(forceSet.Point2.Coord) > ptContainingSeg.PointAtEnd.DistanceTo(forceSet.Point2.Coord))
                {
                    ptContainingSeg.Reverse();
                }

                Domain StagnationDomain = new Domain(new Point3d[0], new Point3d[0],
               new LineCurve[] { ptContainingSeg }, new LineCurve[0],
               new Curve[0], new Curve[0], true);
                return StagnationDomain;
            }

            return new Domain();
        }

        /// <summary>
        /// Cuts the unbounded line through Point1 along force 1 with the design domain and keeps
        /// every piece that holds Point1. More than one piece holds the point when, for example, it
        /// sits on an end shared by two pieces. Such pieces are joined and replaced by the straight
        /// segment between the joined curve's ends. The method returns false, with an invalid
        /// default LineCurve, when no piece holds the point.
        /// </summary>
        private static bool Stagnation1F(this ForceSet forceSet, out LineCurve ptContainingSeg)
        {
            Point3d pt1 = forceSet.Point1.Coord;
            ptContainingSeg = new LineCurve();

            Domain EDomain = CompGeometry.IntersectionLineDomain(forceSet.DesignDomain, new Line(pt1, forceSet.Force1.Direction));

            List<Curve> ValidSegments = new List<Curve>();
            foreach (LineCurve item in EDomain.SegmentsIn)
            {
                if (CompGeometry.IsPtOnSegment(pt1, item)) { ValidSegments.Add(item); }
            }

            // there are more than one segment
            // through which the two points are reachable
            if (ValidSegments.Count > 1)
            {
                // join them
                Curve joinedCurve = Curve.JoinCurves(ValidSegments, Tolerance)[0];
                // Only the first joined curve is used. If the pieces did not join into one curve,
                // the rest are dropped.
                ptContainingSeg = new LineCurve(joinedCurve.PointAtStart, joinedCurve.PointAtEnd);
                return true;
            }
            else if (ValidSegments.Count == 1)
            {
                // The cast relies on SegmentsIn holding LineCurve objects, which the loop above
                // already assumes.
                ptContainingSeg = (LineCurve)ValidSegments[0];
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a direction at Point2: vec1 = −(Point2 − Point1)·N1 − f2, where f2 is force 2
        /// scaled by its magnitude. Example: Point1 = (0,0,0), Point2 = (4,0,0), N1 = 0.5 and f2 =
        /// (0,2,0) give vec1 = (−2,−2,0). The line through Point2 along vec1 is cut by the design
        /// domain, and the pieces holding Point2 are kept and joined as in Stagnation1F.
        /// </summary>
        private static bool Stagnation2F_Peripheral(this ForceSet forceSet, out LineCurve ptContainingSeg)
        {
            Point3d pt1 = forceSet.Point1.Coord;
            Point3d pt2 = forceSet.Point2.Coord;
            Vector3d f2 = forceSet.Force2.Direction * forceSet.Force2.Magnitude;

            ptContainingSeg = new LineCurve();

            Vector3d vec1 = (-(pt2 - pt1) * forceSet.N1) - f2;
            Domain EDomain = CompGeometry.IntersectionLineDomain(forceSet.DesignDomain, new Line(pt2, vec1));
            if (EDomain.isEmpty)
            {
                // If that line misses the design domain, up to 20 other factors are tried in place
                // of N1. Each attempt seeds a new Random with the attempt index, 0 to 19, rather
                // than drawing from one shared generator. When every attempt misses, EDomain stays
                // empty, no segment is found, N1 is left as it was, and the method returns false.
                int attempt = 0;
                double alphaVal = 0;
                while (EDomain.isEmpty && attempt < 20)
                {
                    // use a random number generator
                    // to get valid range of the user.
                    Random random = new Random(attempt);
                    alphaVal = TransformationHelper.RandomDoubleNumber(random);
                    vec1 = (-(pt2 - pt1) * alphaVal) - f2;
                    EDomain = CompGeometry.IntersectionLineDomain(forceSet.DesignDomain, new Line(pt2, vec1));
                    attempt++;
                }

                // The factor that found the domain is written back to the force set, so later
                // steps see the changed N1.
                if (!EDomain.isEmpty) forceSet.N1 = alphaVal;
            }

            List<Curve> ValidSegments = new List<Curve>();
            foreach (LineCurve item in EDomain.SegmentsIn)
            {
                if (CompGeometry.IsPtOnSegment(pt2, item)) { ValidSegments.Add(item); }
            }

            // there are more than one segment
            // through which the two points are reachable
            if (ValidSegments.Count > 1)
            {
                // join them
                Curve joinedCurve = Curve.JoinCurves(ValidSegments, Tolerance)[0];
                ptContainingSeg = new LineCurve(joinedCurve.PointAtStart, joinedCurve.PointAtEnd);
                return true;
            }
            else if (ValidSegments.Count == 1)
            {
                ptContainingSeg = (LineCurve)ValidSegments[0];
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Construct Domains : Stagnation
        /// <summary>
        /// Uses the same dispatch as EntropyStagnationDomain. The monomial and binomial Peripheral
        /// cases return the domain already stored in forceSet.EntropyRateDomain, so they give
        /// whatever the last EntropyDomain or SimplifiedDomain call left there.
        /// </summary>
        private static Domain ConstructStagnationDomain(this ForceSet forceSet)
        {
            switch (forceSet.Type)
            {
                case ForceSetType.Monomial:
                    return forceSet.ConstructStagnationDomain1F();

                case ForceSetType.Binomial:
                    switch (forceSet.Configuration)
                    {
                        case TopologicalConfiguration.Inbetween:
                            return forceSet.ConstructStagnationDomain2F_InbetweenCentral();
                        case TopologicalConfiguration.Peripheral:
                            return forceSet.ConstructStagnationDomain2F_Peripheral();
                        case TopologicalConfiguration.Central:
                            return forceSet.ConstructStagnationDomain2F_InbetweenCentral();
                        default:
                            return new Domain();
                    }
                case ForceSetType.Trinomial:
                    switch (forceSet.Configuration)
                    {
                        case TopologicalConfiguration.Inbetween:
                        case TopologicalConfiguration.Peripheral:
                        case TopologicalConfiguration.Central:
                        default:
                            return new Domain();
                    }
                default:
                    return new Domain();
            }
        }

        private static Domain ConstructStagnationDomain1F(this ForceSet forceSet)
        {
            return forceSet.EntropyRateDomain;
        }

        /// <summary>
        /// Narrows the stored stagnation segment to the part visible from Point2. The segment is
        /// the first entry of EntropyRateDomain.SegmentsIn. The visibility regions come from an
        /// isovist of Point2 inside the master region, with the void regions taken into account.
        /// Only planar design domains are handled, and a failure at any step gives an empty Domain.
        /// </summary>
        private static Domain ConstructStagnationDomain2F_InbetweenCentral(this ForceSet forceSet)
        {
            if (!forceSet.EntropyRateDomain.isEmpty)
            {
                LineCurve entropyDomain = forceSet.EntropyRateDomain.SegmentsIn[0];
                Domain designDomain = forceSet.DesignDomain;

                if (designDomain.isPlanar)
                {
                    Curve[] visibilityRegions = Visibility.IsoVist2D(designDomain.masterRegion, designDomain.voidRegions, forceSet.Point2.Coord);

                    if (visibilityRegions.Length != 0)
                    {
                        // Only the first visibility region is used. Item2 becomes the segment list
                        // of the new domain, but only when the boolean Item1 is true.
                        var intersectionResults = CompGeometry.IntersectionSegmentRegion(entropyDomain, visibilityRegions[0]);

                        if (intersectionResults.Item1)
                        {
                            Domain newDomain = new Domain(new Point3d[0], new Point3d[0], intersectionResults.Item2, new LineCurve[0],
                                new Curve[0], new Curve[0], true);

                            return newDomain;
                        }
                        else return new Domain();
                    }
                    else return new Domain();
                }
                else return new Domain();
            }
            else return new Domain();
        }

        private static Domain ConstructStagnationDomain2F_Peripheral(this ForceSet forceSet)
        {
            return forceSet.EntropyRateDomain;
        }
        #endregion

        #region Divergence
        /// <summary>
        /// Stores the divergence domain on forceSet.EntropyRateDomain even when it is empty, unlike
        /// the stagnation path.
        /// </summary>
        private static Domain DivergenceDomain_Simplified(this ForceSet forceSet)
        {
            Domain DivergenceDomain = forceSet.EntropyDivergenceDomain();
            forceSet.EntropyRateDomain = DivergenceDomain;
            return DivergenceDomain;
        }

        /// <summary>
        /// Returns the design domain itself for each of the three known types, with no narrowing.
        /// </summary>
        private static Domain EntropyDivergenceDomain(this ForceSet forceSet)
        {
            switch (forceSet.Type)
            {
                case ForceSetType.Monomial:
                    return forceSet.DesignDomain;
                case ForceSetType.Binomial:
                    return forceSet.DesignDomain;
                case ForceSetType.Trinomial:
                    return forceSet.DesignDomain;
                default:
                    return new Domain();
            }
        }
        #endregion

        #region Construct Domains : Divergence
        /// <summary>
        /// Divergence construction works from visibility: Point1 for monomial sets, Point2 for
        /// binomial Peripheral sets, and both points for binomial Inbetween or Central sets.
        /// Trinomial and unmatched types give an empty Domain.
        /// </summary>
        private static Domain ConstructDivergenceDomain(this ForceSet forceSet)
        {
            switch (forceSet.Type)
            {
                case ForceSetType.Monomial:
                    return forceSet.ConstructDivergenceDomain1F();

                case ForceSetType.Binomial:
                    switch (forceSet.Configuration)
                    {
                        case TopologicalConfiguration.Inbetween:
                            return forceSet.ConstructDivergenceDomain2F_InbetweenCentral();
                        case TopologicalConfiguration.Peripheral:
                            return forceSet.ConstructDivergenceDomain2F_Peripheral();
                        case TopologicalConfiguration.Central:
                            return forceSet.ConstructDivergenceDomain2F_InbetweenCentral();
                        default:
                            return new Domain();
                    }
                case ForceSetType.Trinomial:
                    switch (forceSet.Configuration)
                    {
                        case TopologicalConfiguration.Inbetween:
                        case TopologicalConfiguration.Peripheral:
                        case TopologicalConfiguration.Central:
                        default:
                            return new Domain();
                    }
                default:
                    return new Domain();
            }
        }

        /// <summary>
        /// Builds Point1's visibility domain on first use and caches it on the point. An existing
        /// but empty domain is returned as it is, unlike in the two-point case below.
        /// </summary>
        private static Domain ConstructDivergenceDomain1F(this ForceSet forceSet)
        {
            if (forceSet.Point1.VisibilityDomain == null)
            {
                forceSet.Point1.BuildVisibilityDomain(forceSet.DesignDomain);
            }
            return forceSet.Point1.VisibilityDomain;
        }

        /// <summary>
        /// Returns the overlap of the regions visible from both points. Each point's visibility
        /// domain is built again when it is null or empty. Only the first flat region of each is
        /// used. If their Boolean intersection is empty, it is tried once more with both curves
        /// simplified.
        /// </summary>
        private static Domain ConstructDivergenceDomain2F_InbetweenCentral(this ForceSet forceSet)
        {
            // if point1's visibility domain doesn't exists, construct it first
            if (forceSet.Point1.VisibilityDomain == null || forceSet.Point1.VisibilityDomain.isEmpty)
            {
                forceSet.Point1.BuildVisibilityDomain(forceSet.DesignDomain);
            }
            // if point2's visibility domain doesn't exists, construct it first
            if (forceSet.Point2.VisibilityDomain == null || forceSet.Point2.VisibilityDomain.isEmpty)
            {
                forceSet.Point2.BuildVisibilityDomain(forceSet.DesignDomain);
            }

            var Output = new Curve[0];
            try
            {
                Curve PtsVisibilityDomainIntersection0 = forceSet.Point1.VisibilityDomain.FlatRegionsIn[0];
                Curve PtsVisibilityDomainIntersection1 = forceSet.Point2.VisibilityDomain.FlatRegionsIn[0];

                Output = Curve.CreateBooleanIntersection(PtsVisibilityDomainIntersection0, PtsVisibilityDomainIntersection1, Tolerance);

                if (Output.Length == 0)
                {
                    Output = Curve.CreateBooleanIntersection(PtsVisibilityDomainIntersection0.Simplify(CurveSimplifyOptions.All, Tolerance, Tolerance),
                                                               PtsVisibilityDomainIntersection1.Simplify(CurveSimplifyOptions.All, Tolerance, Tolerance), Tolerance);
                }
            }
            catch { }

            // Any exception in the block above, such as a visibility domain with no flat region at
            // index 0, is swallowed. The domain is then built from whatever Output last held.
            Domain CircleDomain = new Domain(new Point3d[0], new Point3d[0],
                     new LineCurve[0], new LineCurve[0],
                    Output, new Curve[0], true);

            return CircleDomain;
        }

        /// <summary>
        /// Builds Point2's visibility domain on first use; only a null value triggers the build.
        /// </summary>
        private static Domain ConstructDivergenceDomain2F_Peripheral(this ForceSet forceSet)
        {
            if (forceSet.Point2.VisibilityDomain == null)
            {
                forceSet.Point2.BuildVisibilityDomain(forceSet.DesignDomain);
            }
            return forceSet.Point2.VisibilityDomain;
        }
        #endregion

        #region Geometry Helpers
        /// <summary>
        /// Item1 is the maximum-distance circle around pt1, in the plane of the master region.
        /// Item2 is the minimum-distance circle only when the minimum exceeds Tolerance; otherwise
        /// Item2 is a default Circle.
        /// </summary>
        private static Tuple<Circle, Circle> GetConstrainedCircle(Domain designdomain, Point3d pt1, NodePlacement input)
        {
            Plane EPlane = CompGeometry.PlaneFromRegion(designdomain.masterRegion);

            double min_R = input.minimumDistance;
            double max_R = input.maximumDistance;

            if (min_R > Tolerance)
            {
                Circle max_circle = new Circle(EPlane, pt1, max_R);
                Circle min_circle = new Circle(EPlane, pt1, min_R);

                return new Tuple<Circle, Circle>(max_circle, min_circle);
            }
            else return new Tuple<Circle, Circle>(new Circle(EPlane, pt1, max_R), new Circle());
        }

        /// <summary>
        /// Overload that takes the plane from the design domain's master region and passes it on.
        /// </summary>
        private static Tuple<Curve[], Curve[]> GetConstrainedCircles(Domain designdomain, Point3d pt1, Point3d pt2, NodePlacement input)
        {
            Plane EPlane = CompGeometry.PlaneFromRegion(designdomain.masterRegion);

            return GetConstrainedCircles(EPlane, pt1, pt2, input);
        }

        /// <summary>
        /// Builds the area within max_R of both pt1 and pt2 and, where it can be cut out, at least
        /// min_R from each point. Let d be the distance between the points. For d ≥ 2·max_R the two
        /// outer discs cannot overlap in an area, and the result is empty. Otherwise the lens where
        /// the outer discs overlap is cut by the inner discs. Item1 is the union of the resulting
        /// pieces. Item2 holds the united inner discs only in the case where they are left inside
        /// the lens.
        /// </summary>
        private static Tuple<Curve[], Curve[]> GetConstrainedCircles(Plane plane, Point3d pt1, Point3d pt2, NodePlacement input)
        {
            double min_R = input.minimumDistance;
            double max_R = input.maximumDistance;

            // When min_R is within Tolerance the inner curves stay default LineCurve objects and
            // no inner circle is drawn.
            Curve minCircle1 = new LineCurve();
            Curve minCircle2 = new LineCurve();
            if (min_R > Tolerance)
            {
                minCircle1 = new Circle(plane, pt1, min_R).ToNurbsCurve();
                minCircle2 = new Circle(plane, pt2, min_R).ToNurbsCurve();
            }

            Curve maxCircle1 = new Circle(plane, pt1, max_R).ToNurbsCurve();
            Curve maxCircle2 = new Circle(plane, pt2, max_R).ToNurbsCurve();

            double inputX = pt1.DistanceTo(pt2);
            var resultCircle = new Curve[0];
            var minConstraint = new Curve[0];

            if (inputX < (2 * input.maximumDistance))
            {
                resultCircle = Curve.CreateBooleanIntersection(maxCircle1, maxCircle2, Tolerance);

                if (resultCircle.Length != 0)
                {
                    // Setting the domain to the interval 0 to 1 changes only the curve's
                    // parameterization, not its shape.
                    resultCircle[0].Domain = new Interval(0, 1);

                    // Example with max_R = 10 and d = 12, so d ≥ max_R. With min_R = 5, 12 ≥ 10,
                    // so the inner discs do not overlap and are subtracted one after the other.
                    // With min_R = 7 they overlap, since 12 < 14, so they are united first and the
                    // union is subtracted once.
                    if (inputX >= input.maximumDistance)
                    {
                        if (inputX >= (2 * input.minimumDistance))
                        {
                            Curve[] restrict = Curve.CreateBooleanDifference(resultCircle[0], minCircle1, Tolerance);
                            restrict[0].Domain = new Interval(0, 1);

                            resultCircle = Curve.CreateBooleanDifference(restrict[0], minCircle2, Tolerance);
                        }
                        else
                        {
                            Curve[] restrict = Curve.CreateBooleanUnion(new Curve[] { minCircle1, minCircle2 }, Tolerance);
                            restrict[0].Domain = new Interval(0, 1);

                            resultCircle = Curve.CreateBooleanDifference(resultCircle[0], restrict[0], Tolerance);
                        }
                    }

                    else if (inputX < input.maximumDistance)
                    {
                        // Example with max_R = 10 and min_R = 3. For d = 8, 8 + 3 > 10, so each
                        // inner disc reaches past the far outer circle and both are subtracted
                        // from the lens. For d = 4, 4 + 3 ≤ 10, so each inner disc lies wholly
                        // inside the lens, given min_R below max_R. The lens is then kept whole,
                        // and the inner discs are returned united in minConstraint.
                        if ((inputX + input.minimumDistance) > input.maximumDistance)
                        {
                            Curve[] restrict = Curve.CreateBooleanDifference(resultCircle[0], minCircle1, Tolerance);
                            restrict[0].Domain = new Interval(0, 1);

                            resultCircle = Curve.CreateBooleanDifference(restrict[0], minCircle2, Tolerance);
                        }

                        else
                        {
                            minConstraint = Curve.CreateBooleanUnion(new Curve[] { minCircle1, minCircle2 }, Tolerance);
                        }
                    }
                }
            }

            // The pieces left after the differences are united before being returned as Item1.
            return new Tuple<Curve[], Curve[]>(Curve.CreateBooleanUnion(resultCircle, Tolerance), minConstraint);
        }

        /// <summary>
        /// Mesh counterpart of GetConstrainedCircle: spheres of the maximum and minimum distance
        /// around pt1, each with 12 by 12 divisions. The minimum sphere is built only when min_R
        /// exceeds Tolerance; otherwise Item2 is an empty Mesh.
        /// </summary>
        private static Tuple<Mesh, Mesh> GetConstrainedSphere(Point3d pt1, NodePlacement input)
        {
            double min_R = input.minimumDistance;
            double max_R = input.maximumDistance;

            Mesh minSphere = new Mesh();
            if (min_R > Tolerance)
            {
                minSphere = Mesh.CreateFromSphere(new Sphere(pt1, min_R), 12, 12);
            }

            Mesh maxSphere = Mesh.CreateFromSphere(new Sphere(pt1, max_R), 12, 12);

            if (minSphere.IsValid) return new Tuple<Mesh, Mesh>(maxSphere, minSphere);
            else return new Tuple<Mesh, Mesh>(maxSphere, new Mesh());
        }
        #endregion

        /// <summary>
        /// Clips a planar base domain so that a node stays within input.maximumDistance of the
        /// force points it attaches to, and Converge returns the base domain untouched. Monomial
        /// sets use a circle around Point1, binomial Inbetween sets use circles around both points,
        /// and binomial Peripheral or Central sets use a circle around Point2 only. Other types
        /// throw. A binomial set with any other configuration adds no circle and gets the base
        /// domain back, or an empty Domain if the base was empty.
        /// </summary>
        internal static Domain ConstrainedAndSimplifiedDomainPlanar(this Domain designdomain, Domain simplifiedDomain, ForceSet forceSet, NodePlacement input, EntropyRate eR)
        {
            if (eR == EntropyRate.Converge) return simplifiedDomain;

            Tuple<Circle, Circle> minSphere1 = null;
            Tuple<Circle, Circle> minSphere2 = null;

            if (forceSet.Type == ForceSetType.Monomial)
            {
                minSphere1 = GetConstrainedCircle(designdomain, forceSet.Point1.Coord, input);
            }
            else if (forceSet.Type == ForceSetType.Binomial)
            {
                if (forceSet.Configuration == TopologicalConfiguration.Inbetween)
                {
                    minSphere1 = GetConstrainedCircle(designdomain, forceSet.Point1.Coord, input);
                    minSphere2 = GetConstrainedCircle(designdomain, forceSet.Point2.Coord, input);
                }

                else if (forceSet.Configuration == TopologicalConfiguration.Peripheral || forceSet.Configuration == TopologicalConfiguration.Central)
                {
                    minSphere2 = GetConstrainedCircle(designdomain, forceSet.Point2.Coord, input);
                }
            }
            else
            {
                throw new NotSupportedException("Only monomial and binomial force sets are supported.");
            }

            // The node must lie within the maximum distance of each point it is tied to; the
            // minimum distance is checked on each point drawn.
            var constraints = new List<Domain>();
            // Only Item1, the maximum-distance circle, becomes a constraint, as a domain holding
            // that circle curve; Item2 is not used here. Null entries belong to points that the
            // configuration does not tie the node to.
            foreach (Tuple<Circle, Circle> circles in new[] { minSphere1, minSphere2 })
            {
                if (circles == null) continue;
                constraints.Add(new Domain(new Point3d[0], new Point3d[0], new LineCurve[0], new LineCurve[0],
                    new Curve[] { circles.Item1.ToNurbsCurve() }, new Curve[0], true));
            }
            // Each circle domain is intersected with the base domain in turn, so with two circles
            // the result must lie inside both.
            return FeasibilityDomain(simplifiedDomain, constraints.ToArray());
        }
    }
}
