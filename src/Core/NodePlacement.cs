/*
 * Chooses a position for a new node in a design domain and accepts it only if it passes a set of
 * checks against a force set. GetPoint makes a candidate through GenerateNewPoint, which follows
 * the placement rule: a random point, a normalized parameter, or a user point snapped to the
 * domain. It then passes the candidate to IsApprovedPoint, which checks optional length bounds,
 * containment, boundary clearance and reachability in that order. If a user-driven candidate
 * fails, the object switches itself to random placement and retries up to maxIter times, reseeding
 * after each try. The rule, seed and generator are therefore mutable state that carries over to
 * later calls.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Libra.Core
{
  public class NodePlacement
  {

    /// <summary>
    /// Shared with the geometry helpers and multiplied by lowerTolerance to give the slack allowed
    /// on length constraints.
    /// </summary>
    internal static double Tolerance = CompGeometry.Tolerance;
    public NodePlacementRule nodePlacementRule; // how the inserted nodes will be placed.
    public double tParam; // tParam used to specify position of node
    public Point3d selectedPoint; // point used to specify node position

    public double minimumDistance; // min distance from pt to the two closest nodes
    public double maximumDistance; // max distance from pt to the two closest nodes
    public double clearanceDistance; // min distance from the node to the domain's boundary

    public bool constrLengths; // true: constraint lenghts are enforced
    public System.Random randomness; // random generator of points in the domain
    /// <summary>
    /// GetPoint increments this after each failed attempt and rebuilds randomness from it, so the
    /// retries for a given starting seed repeat exactly.
    /// </summary>
    internal int seedNumber; // keeps track of latest seed used in random point generation

    /// <summary>
    /// Multiplier on Tolerance: a length may fall below minimumDistance, or exceed maximumDistance,
    /// by up to 15 × Tolerance and still pass.
    /// </summary>
    int lowerTolerance = 15; // used to control the enforcement of constraints on tolerance for lenghts
    /// <summary>
    /// Limit on retry candidates in GetPoint after the first one.
    /// </summary>
    int maxIter = 20;


    internal NodePlacement() { }
    /// <summary>
    /// The point is snapped to the domain later through ClosestPt, and clearanceDistance stays 0
    /// here.
    /// </summary>
    internal NodePlacement(Point3d pt)
    {
      nodePlacementRule = NodePlacementRule.UserSelectedPt;
      selectedPoint = pt;
      constrLengths = false;
    }

    /// <summary>
    /// Without min and max distances, constrLengths is false, so IsApprovedPoint skips the length
    /// test.
    /// </summary>
    internal NodePlacement(double dist, Random r, int seed) // random placement without constraint lengths
    {
      nodePlacementRule = NodePlacementRule.Random;
      clearanceDistance = dist;
      constrLengths = false;
      seedNumber = seed;
      randomness = r;
    }

    internal NodePlacement(double dist, Random r, int seed, double minDist, double maxDist) // random placement followed by constraint lengths
    {
      nodePlacementRule = NodePlacementRule.Random;
      clearanceDistance = dist;
      minimumDistance = minDist;
      maximumDistance = maxDist;
      constrLengths = true;
      seedNumber = seed;
      randomness = r;
    }

    /// <summary>
    /// randomness stays null here; GetPoint creates a generator seeded with 0 if it has to fall
    /// back to random placement.
    /// </summary>
    internal NodePlacement(double dist, double t, double minDist, double maxDist) // userSelectedParam
    {
      nodePlacementRule = NodePlacementRule.UserSelectedParam;
      clearanceDistance = dist;
      minimumDistance = minDist;
      maximumDistance = maxDist;
      tParam = t;
      constrLengths = true;
    }

    /// <summary>
    /// Clearance defaults to the geometric tolerance, and random placement to seed 0.
    /// </summary>
    internal NodePlacement(NodePlacementRule nodePrule)
    {
      nodePlacementRule = nodePrule;
      clearanceDistance = Tolerance;
      constrLengths = false;
      randomness = new Random(seedNumber);
    }

    /// <summary>
    /// tParam is stored only for UserSelectedParam; for any other rule it keeps its default of 0.
    /// </summary>
    internal NodePlacement(NodePlacementRule nodePrule, double dist, double t)
    {
      nodePlacementRule = nodePrule;
      clearanceDistance = dist;
      constrLengths = false;
      if (nodePrule == NodePlacementRule.UserSelectedParam)
      {
        tParam = t;
      }
    }
    internal NodePlacement(NodePlacement nodeplacement_to_copy) // nodeplacement copycat
    {
      nodePlacementRule = nodeplacement_to_copy.nodePlacementRule;
      tParam = nodeplacement_to_copy.tParam;
      selectedPoint = new Point3d(nodeplacement_to_copy.selectedPoint.X, nodeplacement_to_copy.selectedPoint.Y, nodeplacement_to_copy.selectedPoint.Z);
      minimumDistance = nodeplacement_to_copy.minimumDistance;
      maximumDistance = nodeplacement_to_copy.maximumDistance;
      clearanceDistance = nodeplacement_to_copy.clearanceDistance;
      constrLengths = nodeplacement_to_copy.constrLengths;
      // The Random instance is shared with the source, so draws on either object advance the same
      // sequence until GetPoint replaces it.
      randomness = nodeplacement_to_copy.randomness;
      seedNumber = nodeplacement_to_copy.seedNumber;
    }

    bool PtSatisfiesClearanceDistance(ModelWithDomain model, Point3d pt)
    {
      // A point closer than clearanceDistance to the model's closest point is rejected; one
      // exactly at that distance passes.
      Point3d closestPt = model.ClosestPt(pt);
      double dist = pt.DistanceTo(closestPt);
      if (dist < clearanceDistance) { return false; }
      return true;
    }

    /// <summary>
    /// Each branch measures only the lengths relevant to its topology and tests min - d &lt;= slack
    /// and d - max &lt;= slack, which means d lies in [min - slack, max + slack]. For example, with
    /// Tolerance 0.001 the slack is 0.015, so for min 1 and max 2 a length of 0.99 passes and 2.02
    /// fails.
    /// </summary>
    bool PtSatisfiesConstrLenghts(ForceSet forceSet, Point3d pt)
    {
      if (forceSet.Type == ForceSetType.Monomial)
      {
        Point3d pt_1 = forceSet.Point1.Coord;
        double distance = pt_1.DistanceTo(pt);
        // Monomial: only the distance from Point1 to the new point is checked.
        if (minimumDistance - distance <= (Tolerance*lowerTolerance) && distance - maximumDistance <= (Tolerance*lowerTolerance)) { return true; }
      }
      else if (forceSet.Type == ForceSetType.Binomial && (forceSet.Configuration == TopologicalConfiguration.Peripheral || forceSet.Configuration == TopologicalConfiguration.Central))
      {
        // Peripheral or Central binomial: the existing Point1–Point2 length and the Point2-to-new
        // length are checked; the distance from Point1 to the new point is not.
        Point3d pt_1 = forceSet.Point1.Coord;
        Point3d pt_2 = forceSet.Point2.Coord;
        double dist_pt_1_2 = pt_1.DistanceTo(pt_2);
        double dist_pt_2_new = pt_2.DistanceTo(pt);
        if (minimumDistance - dist_pt_1_2 <= (Tolerance*lowerTolerance) && dist_pt_1_2 - maximumDistance <= (Tolerance*lowerTolerance) && minimumDistance - dist_pt_2_new <= (Tolerance*lowerTolerance) && dist_pt_2_new - maximumDistance <= (Tolerance*lowerTolerance))
        {
          return true;
        }
      }
      else if (forceSet.Type == ForceSetType.Binomial && forceSet.Configuration == TopologicalConfiguration.Inbetween)
      {
        // Inbetween binomial: the new point must be in range of both Point1 and Point2.
        Point3d pt_1 = forceSet.Point1.Coord;
        Point3d pt_2 = forceSet.Point2.Coord;
        double dist_pt_1_new = pt_1.DistanceTo(pt);
        double dist_pt_2_new = pt_2.DistanceTo(pt);
        if (minimumDistance - dist_pt_1_new <= (Tolerance * lowerTolerance) && dist_pt_1_new - maximumDistance <= (Tolerance * lowerTolerance) && minimumDistance - dist_pt_2_new <= (Tolerance * lowerTolerance) && dist_pt_2_new - maximumDistance <= (Tolerance * lowerTolerance))
        {
          return true;
        }
      }
      else if (forceSet.Type == ForceSetType.Trinomial && forceSet.Configuration == TopologicalConfiguration.Peripheral)
      {
        // Peripheral trinomial: the chain Point1–Point2, Point2–Point3 and Point3–new is checked.
        Point3d pt_1 = forceSet.Point1.Coord;
        Point3d pt_2 = forceSet.Point2.Coord;
        Point3d pt_3 = forceSet.Point3.Coord;
        double dist_pt_1_2 = pt_1.DistanceTo(pt_2);
        double dist_pt_2_3 = pt_2.DistanceTo(pt_3);
        double dist_pt_3_new = pt_3.DistanceTo(pt);
        if (minimumDistance - dist_pt_1_2 <= (Tolerance * lowerTolerance) && dist_pt_1_2 - maximumDistance <= (Tolerance * lowerTolerance) && minimumDistance - dist_pt_2_3 <= (Tolerance * lowerTolerance) && dist_pt_2_3 - maximumDistance <= (Tolerance * lowerTolerance) && minimumDistance - dist_pt_3_new <= (Tolerance * lowerTolerance) && dist_pt_3_new - maximumDistance <= (Tolerance * lowerTolerance))
        {
          return true;
        }
      }
      else if (forceSet.Type == ForceSetType.Trinomial && forceSet.Configuration == TopologicalConfiguration.Inbetween)
      {
        // The local names are shuffled here: pt_1 holds Point2, pt_2 holds Point3 and pt_3 holds
        // Point1. The checks therefore cover Point2–Point3, Point1–new and Point2–new.
        Point3d pt_1 = forceSet.Point2.Coord;
        Point3d pt_2 = forceSet.Point3.Coord;
        Point3d pt_3 = forceSet.Point1.Coord;
        Point3d pt_4 = pt;
        double dist_pt_2_3 = pt_1.DistanceTo(pt_2);
        double dist_pt_1_new = pt_3.DistanceTo(pt_4);
        double dist_pt_2_new = pt_1.DistanceTo(pt_4);

        if (minimumDistance - dist_pt_2_3 <= (Tolerance * lowerTolerance) && dist_pt_2_3 - maximumDistance <= (Tolerance * lowerTolerance) && minimumDistance - dist_pt_1_new <= (Tolerance * lowerTolerance) && dist_pt_1_new - maximumDistance <= (Tolerance * lowerTolerance) && minimumDistance - dist_pt_2_new <= (Tolerance * lowerTolerance) && dist_pt_2_new - maximumDistance <= (Tolerance * lowerTolerance))
        {
          return true;
        }
      }
      else if (forceSet.Type == ForceSetType.Trinomial && forceSet.Configuration == TopologicalConfiguration.Central)
      {
        // Central trinomial: the new point must be in range of all three points.
        Point3d pt_1 = forceSet.Point1.Coord;
        Point3d pt_2 = forceSet.Point2.Coord;
        Point3d pt_3 = forceSet.Point3.Coord;
        double dist_pt_1_new = pt_1.DistanceTo(pt);
        double dist_pt_2_new = pt_2.DistanceTo(pt);
        double dist_pt_3_new = pt_3.DistanceTo(pt);
        if (minimumDistance - dist_pt_1_new <= (Tolerance * lowerTolerance) && dist_pt_1_new - maximumDistance <= (Tolerance * lowerTolerance) && minimumDistance - dist_pt_2_new <= (Tolerance * lowerTolerance) && dist_pt_2_new - maximumDistance <= (Tolerance * lowerTolerance) && minimumDistance - dist_pt_3_new <= (Tolerance * lowerTolerance) && dist_pt_3_new - maximumDistance <= (Tolerance * lowerTolerance))
        {
          return true;
        }
      }
      // Any other combination of type and configuration fails.
      return false;
    }

    /// <summary>
    /// Tests Designdomain.IsPtReachable from the same existing points that the length test pairs
    /// with the new point, and every required point must succeed.
    /// </summary>
    bool PtSatisfiesReachability(ModelWithDomain model, ForceSet forceSet, Point3d pt)
    {
      if (forceSet.Type == ForceSetType.Monomial)
      {
        if (model.Designdomain.IsPtReachable(forceSet.Point1.Coord, pt))
        {
          return true;
        }

      }
      else if (forceSet.Type == ForceSetType.Binomial)
      {
        if (forceSet.Configuration == TopologicalConfiguration.Peripheral || forceSet.Configuration == TopologicalConfiguration.Central)
          if (model.Designdomain.IsPtReachable(forceSet.Point2.Coord, pt)) { return true; }

        if (forceSet.Configuration == TopologicalConfiguration.Inbetween)
          if (model.Designdomain.IsPtReachable(forceSet.Point1.Coord, pt) && model.Designdomain.IsPtReachable(forceSet.Point2.Coord, pt)) { return true; }
      }
      else if (forceSet.Type == ForceSetType.Trinomial)
      {
        if (forceSet.Configuration == TopologicalConfiguration.Peripheral)
          if (model.Designdomain.IsPtReachable(forceSet.Point3.Coord, pt)) { return true; }

        if (forceSet.Configuration == TopologicalConfiguration.Inbetween)
          if (model.Designdomain.IsPtReachable(forceSet.Point1.Coord, pt) && model.Designdomain.IsPtReachable(forceSet.Point2.Coord, pt)) { return true; }

        if (forceSet.Configuration == TopologicalConfiguration.Central)
          if (model.Designdomain.IsPtReachable(forceSet.Point1.Coord, pt) && model.Designdomain.IsPtReachable(forceSet.Point2.Coord, pt) && model.Designdomain.IsPtReachable(forceSet.Point3.Coord, pt)) { return true; }
      }
      // Combinations not listed above are treated as unreachable.
      return false;
    }

    Point3d UserSelectedPt(Domain domain, Point3d userSelectedPt)
    {
      return domain.ClosestPt(userSelectedPt);
    }

    /// <summary>
    /// A linear domain with one segment maps tParam directly along that segment. With several
    /// segments, tParam is read as a fraction of the total length. For segments of lengths 2 and 6,
    /// the breakpoints are [0, 0.25, 1]; tParam 0.5 falls in the second segment at a local value of
    /// (0.5 - 0.25) / 0.75 = 1/3.
    /// </summary>
    Point3d UserSelectedParam(Domain domain, double tParam)
    {
      if (domain.IsLinear())
      {
        if (domain.SegmentsIn.Length == 1)
        {
          return domain.SegmentsIn[0].PointAtNormalizedLength(tParam);
        }
        else
        {
          List<double> bridge_ts = new List<double> { 0 };

          //get total length & l array
          double tot_l = 0;
          // Cumulative lengths, so bridge_ts ends with the total and has one more entry than there
          // are segments.
          foreach (var segment in domain.SegmentsIn) { tot_l += segment.GetLength(); bridge_ts.Add(tot_l); }

          double[] t_param_array = bridge_ts.Select(r => r / tot_l).ToArray();

          LineCurve bridge_edge;
          double t_start;
          double t_end;

          //all t in [0,1]
          //t|param -> Point3d(t_e1)
          //t|param -> Point3d(t_e2) 
          //t|param -> Point3d(t_e3)
          if (tParam == 1)
          {
            // With tParam exactly 1 the search loop below would never find a breakpoint greater
            // than it, so the last segment is chosen directly.
            bridge_edge = domain.SegmentsIn[(domain.SegmentsIn.Length) - 1];
            t_start = t_param_array[t_param_array.Length - 2];
            t_end = t_param_array[t_param_array.Length - 1];
          }
          else
          {
            int i = 0;
            double t_compr = t_param_array[i];
            // Stops at the first breakpoint greater than tParam; index i - 1 is then the segment
            // that contains it.
            while (t_compr <= tParam) { i++; t_compr = t_param_array[i]; }
            // i stays 0 only when tParam is below the first breakpoint of 0, and that case is
            // mapped onto the first segment.
            if (i > 0)
            {
              bridge_edge = domain.SegmentsIn[i - 1];
              t_start = t_param_array[i - 1];
              t_end = t_param_array[i];
            }
            else
            {
              bridge_edge = domain.SegmentsIn[i];
              t_start = t_param_array[0];
              t_end = t_param_array[1];
            }
          }

          // Rescales the global parameter to the chosen segment's own [0, 1] range.
          double t_param_origin = (tParam - t_start) / (t_end - t_start);
          return bridge_edge.PointAtNormalizedLength(t_param_origin);
        }

      }

      else
      {
        // For other domains, the remapped parameter is turned into a point. If IsPtInsideOutFields
        // reports it, the point is moved to ClosestPtOnOutBoundary; otherwise, if it lies outside,
        // it is moved to the domain's closest point.
        Point3d midPoint = domain.UVWtoPoint3d(TransformationHelper.RemapTparam(tParam, domain.isPlanar), domain.isPlanar);
        if (domain.IsPtInsideOutFields(midPoint)) { return domain.ClosestPtOnOutBoundary(midPoint); }
        else if (!domain.IsPtInside(midPoint, false)) { return domain.ClosestPt(midPoint); }
        return midPoint;
      }
    }
    Point3d RandomPtInDomain(Domain domain, Random random)
    {
      return domain.RandomPtAdvanced(random);
    }

    /// <summary>
    /// Picks the generator that matches nodePlacementRule; an unrecognized rule returns the origin.
    /// </summary>
    Point3d GenerateNewPoint(Domain domain)
    {
      switch (nodePlacementRule)
      {
        case NodePlacementRule.Random:
          { return RandomPtInDomain(domain, randomness); }
        case NodePlacementRule.UserSelectedParam:
          { return UserSelectedParam(domain, tParam); }
        case NodePlacementRule.UserSelectedPt:
          { return UserSelectedPt(domain, selectedPoint); }
        default:
          return new Point3d();
      }
    }

    /// <summary>
    /// The checks run in a fixed order, and the first failure returns false without running the
    /// remaining checks.
    /// </summary>
    internal bool IsApprovedPoint(ModelWithDomain model, ForceSet forceSet, Point3d pt)
    {
      // 1. Does it satisfy constraint length?
      if (constrLengths)
      {
        bool approved_ConstraintL = PtSatisfiesConstrLenghts(forceSet, pt);
        if (!approved_ConstraintL) { return false; }
      }

      // 2. Is it inside the Domain?
      bool approved_Inside = model.Designdomain.IsPtInside(pt, false);
      if (!approved_Inside) { return false; }

      // 3. Does it satisfy minimum distance from boundary
      bool approved_Clearance = PtSatisfiesClearanceDistance(model, pt);
      if (!approved_Clearance) { return false; }

      // 4. Is it reachable from other nodes in the forceset?
      bool approved_Reachability = PtSatisfiesReachability(model, forceSet, pt);
      if (!approved_Reachability) { return false; }

      return true;
    }

    internal Tuple<bool, Point3d> GetPoint(ModelWithDomain model, Domain domain, ForceSet forceSet)
    {
      // Debug output of the first two forces and points is written only when the domain has more
      // than one inner segment.
      if (domain.SegmentsIn.Length > 1)
      {
        Debug.WriteLine(forceSet.Force1.Direction);
        Debug.WriteLine(forceSet.Force1.Magnitude);
        Debug.WriteLine(forceSet.Force2.Direction);
        Debug.WriteLine(forceSet.Force2.Magnitude);
        Debug.WriteLine(forceSet.Point1.Coord);
        Debug.WriteLine(forceSet.Point2.Coord);

      }
      Point3d testPoint = GenerateNewPoint(domain);
      bool isApprovedPt = IsApprovedPoint(model, forceSet, testPoint);

      // This fallback changes the object permanently, so later calls on the same instance also
      // place nodes randomly, starting from seed 0.
      if (!isApprovedPt && (nodePlacementRule == NodePlacementRule.UserSelectedParam || nodePlacementRule == NodePlacementRule.UserSelectedPt))
      {
        nodePlacementRule = NodePlacementRule.Random;
        seedNumber = 0;
        randomness = new Random(0);
      }

      int iter = 0;
      // Up to maxIter further candidates are tried; after the fallback above, all of them are
      // random.
      while (!isApprovedPt && iter < maxIter)
      {
        testPoint = GenerateNewPoint(domain); // random placement                     
        isApprovedPt = IsApprovedPoint(model, forceSet, testPoint);
        // Reseeding after each attempt means the candidates after a fallback come from Random(0),
        // Random(1) and so on. When the loop ends with a success, seedNumber is one past the seed
        // that produced the point.
        seedNumber += 1;
        randomness = new Random(seedNumber);
        iter++;
      }

      // On failure the flag is false and the point is the origin, so callers must check the flag
      // before using the point.
      if (isApprovedPt) { return new Tuple<bool, Point3d>(true, testPoint); }
      else return new Tuple<bool, Point3d>(false, new Point3d());
    }

    public override string ToString()
    {

      // The output looks like "UserSelectedParam [seed number: 0] [t_param: 0.5]", or "Random
      // [seed number: 3] [-]" for random placement.
      string result = "[";
      if (nodePlacementRule == NodePlacementRule.Random)
      {

        result = result + "-";
      }
      else if (nodePlacementRule == NodePlacementRule.UserSelectedParam)
      {
        result = result + "t_param: " + tParam.ToString();
      }
      else if (nodePlacementRule == NodePlacementRule.UserSelectedPt)
      {
        result = result + "pt: " + selectedPoint.ToString();
      }

      return nodePlacementRule.ToString() + " " + "[" + "seed number: " + seedNumber.ToString() + "] " + result + "]";
    }
  }
}
