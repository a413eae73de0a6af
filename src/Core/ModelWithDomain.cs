/*
 * Extends Model with a design domain and a step-by-step record of how the form diagram is grown. A
 * step starts with BuildForceSet, which groups one to three forces when the domain's reachability
 * tests allow. ApplyTransformation then has SolveRuleFinal compute ten result vectors, stores them
 * in ForcesHistory and hands them to UpdateModel, which adds forces and bars and removes the
 * consumed forces. Temp tracks the ids of forces created by steps, and rhinoBars keeps one line
 * per added bar for ClosestPt. PoliciesHistory is filled separately through UpdatePoliciesHistory
 * and needs one entry per step so its keys match ForcesHistory. ComputeMetrics, GetNodesBars,
 * GetExteriorInteriorForces and the two tabular methods read this state for display and CSV
 * output.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using static Libra.Core.TransformationHelper;

namespace Libra.Core
{
    public class ModelWithDomain : Model
    {
        /// <summary>
        /// Only the clone constructor assigns this, copying the reference from its source, so it is
        /// null unless some other code sets it.
        /// </summary>
        internal ModelWithDomain InitialModel;

        /// <summary>
        /// Shared by reference with every clone. BuildForceSet uses it for reachability tests and
        /// ForceSet construction, and ComputeMetrics uses it for its planarity check.
        /// </summary>
        public readonly Domain Designdomain;
        /// <summary>
        /// Taken from the domain at construction and false for the default constructor.
        /// ComputeMetrics reads Designdomain.isPlanar directly instead of this copy.
        /// </summary>
        internal readonly bool IsDesignDomainPlanar;
        /// <summary>
        /// One alphabetic node at the origin, created once per model and passed as an alphabetic
        /// endpoint of every force and bar edge this class creates. Clones reuse the same instance.
        /// </summary>
        internal readonly AlphabeticNode UselessPoint;
        /// <summary>
        /// One entry per applied step, keyed 1, 2, 3... by UpdatePoliciesHistory. Each entry holds
        /// the force-set selection, node placement and indeterminacy settings, the chosen force
        /// set, the placement point pt4, and the preferred and applied entropy rates.
        /// GetTabularHistory expects a ForcesHistory entry under every key used here.
        /// </summary>
        internal Dictionary<int, Tuple<ForceSetSelection, NodePlacement, ForceIndeterminacies, ForceSet, Rhino.Geometry.Point3d, EntropyRate, EntropyRate>> PoliciesHistory;
        /// <summary>
        /// Per step, the ten vectors returned by SolveRuleFinal, keyed like PoliciesHistory.
        /// UpdateModel reads them in the order a1, a2, a3, d, e1, e2, e3, m1, m2, m3.
        /// </summary>
        public Dictionary<int, Coord3D[]> ForcesHistory;
        /// <summary>
        /// Ids of the forces created while steps are applied: AddSingleForce adds each one, and
        /// UpdateModel removes those it consumes. GetExteriorInteriorForces reports forces in this
        /// list as interior, and GetTabularPerformance counts them as interim forces.
        /// </summary>
        public List<int> Temp;
        /// <summary>
        /// Line geometry of each bar added through UpdateModel, appended alongside each
        /// AddSingleEdgeBar call. ClosestPt snaps to these lines rather than to the Bars
        /// collection.
        /// </summary>
        private readonly List<Rhino.Geometry.LineCurve> rhinoBars = new List<Rhino.Geometry.LineCurve>();

        /// <summary>
        /// Same distance threshold as CompGeometry. UpdateModel uses it to decide whether pt4
        /// coincides with an existing point of the force set.
        /// </summary>
        internal static readonly double Tolerance = CompGeometry.Tolerance;

        /// <summary>
        /// Builds an empty model with a new Domain and empty histories. IsDesignDomainPlanar is
        /// fixed to false here.
        /// </summary>
        public ModelWithDomain()
        {
            Designdomain = new Domain();
            IsDesignDomainPlanar = false;
            Temp = new List<int>();
            UselessPoint = CreateAlphabeticNode(new Coord3D(0.0, 0.0, 0.0));
            PoliciesHistory = new Dictionary<int, Tuple<ForceSetSelection, NodePlacement, ForceIndeterminacies, ForceSet, Rhino.Geometry.Point3d, EntropyRate, EntropyRate>>();
            ForcesHistory = new Dictionary<int, Coord3D[]>();
        }

        /// <summary>
        /// Wraps an existing Model. tempForces is stored without copying, so the caller's list
        /// changes as steps add and remove interim forces. rhinoBars starts empty even when m
        /// already has bars, so ClosestPt only sees bars added afterwards through UpdateModel.
        /// </summary>
        public ModelWithDomain(Model m, Domain d, List<int> tempForces) : base(m)
        {
            Designdomain = d;
            IsDesignDomainPlanar = d.isPlanar;
            Temp = tempForces;
            UselessPoint = CreateAlphabeticNode(new Coord3D(0.0, 0.0, 0.0));
            PoliciesHistory = new Dictionary<int, Tuple<ForceSetSelection, NodePlacement, ForceIndeterminacies, ForceSet, Rhino.Geometry.Point3d, EntropyRate, EntropyRate>>();
            ForcesHistory = new Dictionary<int, Coord3D[]>();
        }

        // clone
        internal ModelWithDomain(ModelWithDomain model_to_copy) : base(model_to_copy)
        {
            // The copy gets its own dictionaries and lists, so later steps on one model do not add
            // or remove entries in the other. The Domain, UselessPoint, InitialModel and the
            // objects inside the entries are shared by reference.
            this.InitialModel = model_to_copy.InitialModel;
            this.Designdomain = model_to_copy.Designdomain;
            this.IsDesignDomainPlanar = model_to_copy.IsDesignDomainPlanar;
            this.UselessPoint = model_to_copy.UselessPoint;
            this.PoliciesHistory = new Dictionary<int, Tuple<ForceSetSelection, NodePlacement, ForceIndeterminacies, ForceSet, Rhino.Geometry.Point3d, EntropyRate, EntropyRate>>();
            foreach (var kvp in model_to_copy.PoliciesHistory)
            {
                int key = kvp.Key;
                var value = kvp.Value;
                // Only the tuple is rebuilt; its seven items are the same objects held by the
                // source entry.
                PoliciesHistory.Add(key, new Tuple<ForceSetSelection, NodePlacement, ForceIndeterminacies, ForceSet, Rhino.Geometry.Point3d, EntropyRate, EntropyRate>(value.Item1, value.Item2, value.Item3, value.Item4, value.Item5, value.Item6, value.Item7));
            }
            this.ForcesHistory = new Dictionary<int, Coord3D[]>();
            // The Coord3D arrays themselves are shared between source and copy.
            foreach (var kvp in model_to_copy.ForcesHistory) { ForcesHistory.Add(kvp.Key, kvp.Value); }
            this.Temp = new List<int>();
            foreach (int id in model_to_copy.Temp) { Temp.Add(id); }
            // The LineCurve objects are shared; only the list holding them is new.
            rhinoBars.AddRange(model_to_copy.rhinoBars);
        }

        /// <summary>
        /// Resolves each id in Temp through GetForce, keeping Temp's order. The result is a new
        /// list, so changing it does not change Temp.
        /// </summary>
        internal List<Force> ForceIdToObjects()
        {
            List<Force> ret = new List<Force>();

            foreach (int id in Temp) { ret.Add(GetForce(id)); }

            return ret;
        }

        /// <summary>
        /// Delegates to the domain; the meaning of the tuple's double is set by
        /// Domain.DomainBoundingBoxProperties.
        /// </summary>
        internal Tuple<Rhino.Geometry.BoundingBox, double> GetBoundingBoxProperties()
        {
            return this.Designdomain.DomainBoundingBoxProperties();
        }

        /// <summary>
        /// Groups one to three forces into a ForceSet for the requested configuration. It returns a
        /// parameterless ForceSet when the count is outside 1..3 or a reachability test in the
        /// domain fails. For two forces, Central and Peripheral both need the two anchors to be
        /// reachable from each other, and both yield a Peripheral set. For example, requesting
        /// Central for anchors that IsPtReachable accepts gives a Peripheral ForceSet.
        /// </summary>
        internal ForceSet BuildForceSet(List<Force> forces, TopologicalConfiguration config)
        {
            switch (forces.Count)
            {
                case 1:
                    Force f = forces[0];
                    // A single force needs no reachability check.
                    return new ForceSet(f, Designdomain);
                case 2:
                    Force f1 = forces[0];
                    Force f2 = forces[1];
                    if (config == TopologicalConfiguration.Inbetween)
                    {
                        // Inbetween pairs are built without any reachability test.
                        return new ForceSet(f1, f2, Designdomain, config: TopologicalConfiguration.Inbetween);
                    }
                    else if (config == TopologicalConfiguration.Central || config == TopologicalConfiguration.Peripheral)
                    {
                        if (Designdomain.IsPtReachable(f1.Anchor.Coord, f2.Anchor.Coord))
                        { return new ForceSet(f1, f2, Designdomain, config: TopologicalConfiguration.Peripheral); }
                    }
                    // Reached when a Central or Peripheral pair is not reachable, and for any
                    // other configuration.
                    return new ForceSet();
                case 3:
                    Force f3 = forces[0];
                    Force f4 = forces[1];
                    Force f5 = forces[2];
                    if (config == TopologicalConfiguration.Inbetween)
                    {
                        // Inbetween with three forces tests only the second and third anchors.
                        // When that test fails, the Central and Peripheral checks below cannot
                        // match, so the method ends with the parameterless set.
                        if (Designdomain.IsPtReachable(f4.Anchor.Coord, f5.Anchor.Coord))
                        { return new ForceSet(f3, f4, f5, Designdomain, config: TopologicalConfiguration.Inbetween); }
                    }
                    // Central with three forces is built without any reachability test.
                    if (config == TopologicalConfiguration.Central) { return new ForceSet(f3, f4, f5, Designdomain, config: TopologicalConfiguration.Central); }
                    if (config == TopologicalConfiguration.Peripheral)
                    {
                        Rhino.Geometry.Point3d p2 = f4.Anchor.Coord;
                        // Peripheral needs a chain through the second force: first to second and
                        // second to third must both be reachable. First to third is not tested.
                        if (Designdomain.IsPtReachable(f3.Anchor.Coord, p2) && Designdomain.IsPtReachable(p2, f5.Anchor.Coord))
                        { return new ForceSet(f3, f4, f5, Designdomain, config: TopologicalConfiguration.Peripheral); }
                    }
                    return new ForceSet();
                default:
                    return new ForceSet();
            }
        }

        /// <summary>
        /// Keys are Count + 1, so they run 1, 2, 3... as long as no entry is removed;
        /// Dictionary.Add throws if a key repeats. Each call must be paired with one
        /// ApplyTransformation, which calls SaveRebuildInfo, so that both histories carry the same
        /// keys for GetTabularHistory.
        /// </summary>
        internal void UpdatePoliciesHistory(ForceSetSelection forceS, NodePlacement nodeP, ForceIndeterminacies forceI, ForceSet forceSet, Rhino.Geometry.Point3d pt, EntropyRate eR_pref, EntropyRate eR_applied)
        {
            PoliciesHistory.Add(PoliciesHistory.Count + 1, new Tuple<ForceSetSelection, NodePlacement, ForceIndeterminacies, ForceSet, Rhino.Geometry.Point3d, EntropyRate, EntropyRate>(forceS, nodeP, forceI, forceSet, pt, eR_pref, eR_applied));
        }

        /// <summary>
        /// Uses the same Count + 1 numbering as UpdatePoliciesHistory, so the n-th saved step lands
        /// under key n.
        /// </summary>
        internal void SaveRebuildInfo(Coord3D[] transformationResults)
        {
            ForcesHistory.Add(ForcesHistory.Count + 1, transformationResults);
        }

        /// <summary>
        /// Runs one rule step: SolveRuleFinal computes the ten result vectors from the force set,
        /// the point, the entropy rate and the three magnitudes; SaveRebuildInfo stores them;
        /// UpdateModel applies them. The Recorder calls bracket the step without a try/finally, so
        /// an exception in between leaves the start flag without its end.
        /// </summary>
        internal void ApplyTransformation(ForceSet forceSet, Rhino.Geometry.Point3d pt, EntropyRate eR, double[] force_magnitudes)
        {
            Recorder.FlagOperationStart("ApplyTransformation", new object[] { forceSet, pt, eR, force_magnitudes });

            // Gets forces to be updated/output
            Coord3D[] transformationResults;

            // Retrieve rule's results
            transformationResults = SolveRuleFinal(forceSet, pt, eR, force_magnitudes);

            // Save info to enable rebuilding
            SaveRebuildInfo(transformationResults);

            // Update model
            UpdateModel(transformationResults, forceSet, pt);

            Recorder.FlagOperationEnd();
        }

        // eliminate static ones after a rule
        private void EliminateTempForces(ForceSet forceSet)
        {
            int f1_id = forceSet.Force1.Id;
            if (forceSet.Type == ForceSetType.Monomial)
            {
                if (Temp.Contains(f1_id)) { Temp.Remove(f1_id); }
            }
            else if (forceSet.Type == ForceSetType.Binomial)
            {
                int f2_id = forceSet.Force2.Id;
                if (Temp.Contains(f1_id)) { Temp.Remove(f1_id); }
                if (Temp.Contains(f2_id)) { Temp.Remove(f2_id); }
            }
            else if (forceSet.Type == ForceSetType.Trinomial)
            {
                int f2_id = forceSet.Force2.Id;
                int f3_id = forceSet.Force3.Id;
                if (Temp.Contains(f1_id)) { Temp.Remove(f1_id); }
                if (Temp.Contains(f2_id)) { Temp.Remove(f2_id); }
                if (Temp.Contains(f3_id)) { Temp.Remove(f3_id); }
            }
        }

        /// <summary>
        /// Applies one step's result vectors. pt4 is checked against the set's points within
        /// Tolerance, in the order Point1, Point2, Point3; a matched point is reused as the node,
        /// otherwise a new node is created at pt4. d is attached to the node, and each mi bar joins
        /// it to Pi, except the bar to the node's own point. Every force of the set except one at a
        /// reused point is removed from Temp and the model, whether or not its bar vector is
        /// non-zero.
        /// </summary>
        internal void UpdateModel(Coord3D[] transformationResults, ForceSet forceSet, Rhino.Geometry.Point3d pt4)
        {
            // transformations will be added to the model
            Coord3D a1 = transformationResults[0];
            Coord3D a2 = transformationResults[1];
            Coord3D a3 = transformationResults[2];
            Coord3D d = transformationResults[3];
            Coord3D e1 = transformationResults[4];
            Coord3D e2 = transformationResults[5];
            Coord3D e3 = transformationResults[6];
            Coord3D m1 = transformationResults[7];
            Coord3D m2 = transformationResults[8];
            Coord3D m3 = transformationResults[9];

            List<RealNumericNode[]> newRhinoBarCoords = new List<RealNumericNode[]>();

            // assuming that sharing is caring, forceSet has the required information to use the other methods
            RealNumericNode p1 = forceSet.Point1;
            // For a Monomial set, Point2 and Point3 are not used by the branches below. The final
            // a and e additions reach them only when those vectors are non-zero.
            RealNumericNode p2 = forceSet.Point2;
            RealNumericNode p3 = forceSet.Point3;
            RealNumericNode newNode;

            // forceSet updating
            if (forceSet.Type == ForceSetType.Monomial)
            {
                // A vector whose Norm is exactly zero means nothing to add, which is why every
                // addition in this method is guarded. Here pt4 lies on the force's own point, so
                // only d is attached there and Force1 stays in the model.
                if (forceSet.Point1.Coord.DistanceTo(pt4) < Tolerance)
                {
                    if (d.Norm != 0) { AddSingleForce(d, p1); }
                }
                else
                {
                    // pt4 is away from P1: a new node is created there, m1 bridges it to P1, and
                    // Force1 is removed from Temp and the model even when m1 is zero.
                    newNode = CreateRealNumericNode(GH_Integration.GH_Converter.ToCoord3D(pt4));
                    // update form diagram with new forces
                    if (d.Norm != 0) { AddSingleForce(d, newNode); }
                    if (m1.Norm != 0)
                    {
                        AddSingleEdgeBar(m1, newNode, p1);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(pt4, p1.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { newNode, p1 });
                    }
                    // update temp lists with status of the forces
                    int f1_id = forceSet.Force1.Id;
                    if (Temp.Contains(f1_id)) { Temp.Remove(f1_id); }
                    // eliminate the forces of the forceset
                    Core_RemoveForce(forceSet.Force1);
                }
            }
            else if (forceSet.Type == ForceSetType.Binomial)
            {
                // Example: if pt4 is within Tolerance of Point1, P1 becomes the node. d is
                // attached there, m2 links P1 to P2, and Force2 is removed while Force1 remains.
                // Point1 is tested first, so when pt4 is close to both points, P1 wins.
                if (forceSet.Point1.Coord.DistanceTo(pt4) < Tolerance)
                {
                    if (d.Norm != 0) { AddSingleForce(d, p1); }
                    if (m2.Norm != 0)
                    {
                        AddSingleEdgeBar(m2, p1, p2);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(p1.Coord, p2.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { p1, p2 });
                    }
                    int f2_id = forceSet.Force2.Id;
                    if (Temp.Contains(f2_id)) { Temp.Remove(f2_id); }
                    Core_RemoveForce(forceSet.Force2);
                }
                else if (forceSet.Point2.Coord.DistanceTo(pt4) < Tolerance)
                {
                    // The same handling with P2 as the node: m1 runs from P2 to P1 and Force1 is
                    // removed.
                    if (d.Norm != 0) { AddSingleForce(d, p2); }
                    if (m1.Norm != 0)
                    {
                        AddSingleEdgeBar(m1, p2, p1);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(p2.Coord, p1.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { p2, p1 });
                    }
                    int f1_id = forceSet.Force1.Id;
                    if (Temp.Contains(f1_id)) { Temp.Remove(f1_id); }
                    Core_RemoveForce(forceSet.Force1);
                }
                else
                {
                    // pt4 matches neither point, so both forces are replaced by a new node joined
                    // to P1 by m1 and to P2 by m2.
                    newNode = CreateRealNumericNode(GH_Integration.GH_Converter.ToCoord3D(pt4));
                    if (d.Norm != 0) { AddSingleForce(d, newNode); }
                    if (m1.Norm != 0)
                    {
                        AddSingleEdgeBar(m1, newNode, p1);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(pt4, p1.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { newNode, p1 });
                    }
                    if (m2.Norm != 0)
                    {
                        AddSingleEdgeBar(m2, newNode, p2);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(pt4, p2.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { newNode, p2 });
                    }
                    int f1_id = forceSet.Force1.Id;
                    if (Temp.Contains(f1_id)) { Temp.Remove(f1_id); }
                    int f2_id = forceSet.Force2.Id;
                    if (Temp.Contains(f2_id)) { Temp.Remove(f2_id); }
                    Core_RemoveForce(forceSet.Force1);
                    Core_RemoveForce(forceSet.Force2);
                }
            }
            else if (forceSet.Type == ForceSetType.Trinomial)
            {
                // The same pattern for three forces: the first point within Tolerance of pt4
                // becomes the node. The bars to the two other points use their m vectors, and only
                // the forces at those two points are removed.
                if (forceSet.Point1.Coord.DistanceTo(pt4) < Tolerance)
                {
                    if (d.Norm != 0) { AddSingleForce(d, p1); }
                    if (m2.Norm != 0)
                    {
                        AddSingleEdgeBar(m2, p1, p2);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(p1.Coord, p2.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { p1, p2 });
                    }
                    if (m3.Norm != 0)
                    {
                        AddSingleEdgeBar(m3, p1, p3);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(p1.Coord, p3.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { p1, p3 });
                    }
                    int f2_id = forceSet.Force2.Id;
                    if (Temp.Contains(f2_id)) { Temp.Remove(f2_id); }
                    int f3_id = forceSet.Force3.Id;
                    if (Temp.Contains(f3_id)) { Temp.Remove(f3_id); }
                    Core_RemoveForce(forceSet.Force2);
                    Core_RemoveForce(forceSet.Force3);
                }
                else if (forceSet.Point2.Coord.DistanceTo(pt4) < Tolerance)
                {
                    if (d.Norm != 0) { AddSingleForce(d, p2); }
                    if (m1.Norm != 0)
                    {
                        AddSingleEdgeBar(m1, p2, p1);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(p2.Coord, p1.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { p2, p1 });
                    }
                    if (m3.Norm != 0)
                    {
                        AddSingleEdgeBar(m3, p2, p3);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(p2.Coord, p3.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { p2, p3 });
                    }
                    int f1_id = forceSet.Force1.Id;
                    if (Temp.Contains(f1_id)) { Temp.Remove(f1_id); }
                    int f3_id = forceSet.Force3.Id;
                    if (Temp.Contains(f3_id)) { Temp.Remove(f3_id); }
                    Core_RemoveForce(forceSet.Force1);
                    Core_RemoveForce(forceSet.Force3);
                }
                else if (forceSet.Point3.Coord.DistanceTo(pt4) < Tolerance)
                {
                    // Reached only when pt4 is away from P1 and P2 but within Tolerance of P3.
                    if (d.Norm != 0) { AddSingleForce(d, p3); }
                    if (m1.Norm != 0)
                    {
                        AddSingleEdgeBar(m1, p3, p1);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(p3.Coord, p1.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { p3, p1 });
                    }
                    if (m2.Norm != 0)
                    {
                        AddSingleEdgeBar(m2, p3, p2);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(p3.Coord, p2.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { p3, p2 });
                    }
                    int f1_id = forceSet.Force1.Id;
                    if (Temp.Contains(f1_id)) { Temp.Remove(f1_id); }
                    int f2_id = forceSet.Force2.Id;
                    if (Temp.Contains(f2_id)) { Temp.Remove(f2_id); }
                    Core_RemoveForce(forceSet.Force1);
                    Core_RemoveForce(forceSet.Force2);
                }
                else
                {
                    // No match: a new node carries d and up to three bars, and all three forces of
                    // the set are removed.
                    newNode = CreateRealNumericNode(GH_Integration.GH_Converter.ToCoord3D(pt4));
                    if (d.Norm != 0) { AddSingleForce(d, newNode); }
                    if (m1.Norm != 0)
                    {
                        AddSingleEdgeBar(m1, newNode, p1);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(pt4, p1.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { newNode, p1 });
                    }
                    if (m2.Norm != 0)
                    {
                        AddSingleEdgeBar(m2, newNode, p2);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(pt4, p2.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { newNode, p2 });
                    }
                    if (m3.Norm != 0)
                    {
                        AddSingleEdgeBar(m3, newNode, p3);
                        rhinoBars.Add(new Rhino.Geometry.LineCurve(pt4, p3.Coord));
                        newRhinoBarCoords.Add(new RealNumericNode[] { newNode, p3 });
                    }
                    int f1_id = forceSet.Force1.Id;
                    if (Temp.Contains(f1_id)) { Temp.Remove(f1_id); }
                    int f2_id = forceSet.Force2.Id;
                    if (Temp.Contains(f2_id)) { Temp.Remove(f2_id); }
                    int f3_id = forceSet.Force3.Id;
                    if (Temp.Contains(f3_id)) { Temp.Remove(f3_id); }
                    Core_RemoveForce(forceSet.Force1);
                    Core_RemoveForce(forceSet.Force2);
                    Core_RemoveForce(forceSet.Force3);
                }
            }


            // adding the new forces
            if (a1.Norm != 0) { AddSingleForce(a1, p1); }
            // These additions run for every set type after the node handling, so a1, a2 and a3
            // attach to the set's original points, never to a new node.
            if (a2.Norm != 0) { AddSingleForce(a2, p2); }
            if (a3.Norm != 0) { AddSingleForce(a3, p3); }
            // adding new bars
            if (e1.Norm != 0)
            {
                // The e bars follow the triangle order P1-P2, P2-P3, P3-P1, whichever point served
                // as the node.
                AddSingleEdgeBar(e1, p1, p2);
                rhinoBars.Add(new Rhino.Geometry.LineCurve(p1.Coord, p2.Coord));
                newRhinoBarCoords.Add(new RealNumericNode[] { p1, p2 });
            }
            if (e2.Norm != 0)
            {
                AddSingleEdgeBar(e2, p2, p3);
                rhinoBars.Add(new Rhino.Geometry.LineCurve(p2.Coord, p3.Coord));
                newRhinoBarCoords.Add(new RealNumericNode[] { p2, p3 });
            }
            if (e3.Norm != 0)
            {
                AddSingleEdgeBar(e3, p3, p1);
                rhinoBars.Add(new Rhino.Geometry.LineCurve(p3.Coord, p1.Coord));
                newRhinoBarCoords.Add(new RealNumericNode[] { p3, p1 });
            }
        }

        /// <summary>
        /// Creates one interim force. Its id goes into Temp, and its edge runs from the anchor to
        /// NodeAtInfinity, with UselessPoint and a new alphabetic node at the force vector's
        /// coordinates as the alphabetic pair. Callers in this class never pass isPushing, so these
        /// forces are pulling.
        /// </summary>
        private Force AddSingleForce(Coord3D force, RealNumericNode anchor, bool isPushing = false)
        {
            AlphabeticNode useless = UselessPoint;
            AlphabeticNode anchor2Node = CreateAlphabeticNode(force);
            Force f = Core_CreateForce(anchor, isPushing);
            Temp.Add(f.Id);
            Core_CreateEdge(EdgeType.Force_Single, anchor, NodeAtInfinity, useless, anchor2Node, f);

            return f;
        }

        /// <summary>
        /// Creates a bar between two existing nodes plus its Bar_Double edge, whose alphabetic node
        /// sits at the force vector's coordinates. The bar is in compression unless
        /// force.IsDirectedLike(anchor2 - anchor) holds. With anchor (0,0,0), anchor2 (1,0,0) and
        /// force (2,0,0), if IsDirectedLike accepts these, the bar is marked as not in compression,
        /// and swapping the anchors flips the flag. UpdateModel passes the node first for m bars.
        /// </summary>
        private Bar AddSingleEdgeBar(Coord3D force, RealNumericNode anchor, RealNumericNode anchor2)
        {
            AlphabeticNode useless = UselessPoint;
            AlphabeticNode anchor2Node = CreateAlphabeticNode(force);
            Bar b = Core_CreateBar(anchor, anchor2);
            b.isInCompression = !force.IsDirectedLike(GH_Integration.GH_Converter.ToCoord3D(anchor2.Coord) - GH_Integration.GH_Converter.ToCoord3D(anchor.Coord));
            Core_CreateEdge(EdgeType.Bar_Double, anchor, anchor2, useless, anchor2Node, b);

            return b;
        }

        /// <summary>
        /// Returns, in order: the bar count; the node count; the number of bar crossings; the sum
        /// of magnitude times length over all bars, rounded to one decimal; [min, max] bar length
        /// and [min, max] bar force magnitude, rounded to two decimals; and the area of the bar
        /// endpoints' 2D convex hull, which is zero for a non-planar domain. With no bars every
        /// entry is zero, including the node count.
        /// </summary>
        internal Tuple<int, int, int, double, double[], double[],double> ComputeMetrics()
        {
            double compEnergy = 0.0;
            double min_bar_length = 1000000.0;
            double max_bar_length = -1000000.0;
            double min_force_magnitude = 1000000.0;
            double max_force_magnitude = -1000000.0;

            // intersections;
            List<Rhino.Geometry.Point3d> intersection_pts = new List<Rhino.Geometry.Point3d>();

            if (Bars.Length != 0)
            {
                foreach (Bar bar in Bars)
                {
                    // Example: a bar of magnitude 2 and length 3 plus a bar of magnitude 1 and
                    // length 4 give 2*3 + 1*4 = 10.
                    double qL = bar.ForceMagnitude;
                    double barLength = bar.Length;
                    compEnergy = compEnergy + qL * barLength;

                    if (barLength < min_bar_length) { min_bar_length = barLength; }
                    if (barLength > max_bar_length) { max_bar_length = barLength; }
                    if (qL < min_force_magnitude) { min_force_magnitude = qL; }
                    if (qL > max_force_magnitude) { max_force_magnitude = qL; }
                }

                Tuple<List<Rhino.Geometry.LineCurve>, List<Rhino.Geometry.LineCurve>, List<Rhino.Geometry.Point3d>, List<Rhino.Geometry.Point3d>, List<Rhino.Geometry.LineCurve>> tuple = this.GetNodesBars();

                List<Rhino.Geometry.LineCurve> allGeometries = tuple.Item5;
                
                // Each unordered pair of bar lines is tested once, since j starts after i.
                for (int i = 0; i < allGeometries.Count-1; i++)
                {
                    for(int j = i+1; j < allGeometries.Count; j++)
                    {
                        Tuple<bool, Rhino.Geometry.Point3d> res = CompGeometry.IntersectionSegmentSegment(allGeometries[i], allGeometries[j]);
                        if (res.Item1)
                        {
                            Rhino.Geometry.Point3d pp = res.Item2;
                            Rhino.Geometry.Point3d intersectionPt = new Rhino.Geometry.Point3d(pp.X, pp.Y, pp.Z);
                            // A hit counts only when it is away from both ends of segment j, so
                            // bars meeting at a shared node are not counted; the ends of segment i
                            // are not tested. Equal points are counted once, using exact Point3d
                            // equality.
                            if (pp.DistanceTo(allGeometries[j].PointAtStart) > CompGeometry.Tolerance && pp.DistanceTo(allGeometries[j].PointAtEnd) > CompGeometry.Tolerance && !intersection_pts.Contains(intersectionPt))
                            {
                                intersection_pts.Add(intersectionPt);   
                            }
                        }
                    }
                }

                double area = 0;
                // Only planar domains get an area, taken from the convex hull of the distinct bar
                // endpoints.
                if(Designdomain.isPlanar) { area = Rhino.Geometry.AreaMassProperties.Compute(CompGeometry.ConvexHull2D(tuple.Item3)).Area; }

                return new Tuple<int, int, int, double, double[], double[], double>(Bars.Length, this.NodesInFormDiagram.Length, intersection_pts.Count, Math.Round(compEnergy, 1), new double[] { Math.Round(min_bar_length, 2), Math.Round(max_bar_length, 2) }, new double[] { Math.Round(min_force_magnitude, 2), Math.Round(max_force_magnitude, 2) }, area);
            }
            else
            {
                return new Tuple<int, int, int, double, double[], double[], double>(0, 0, 0, 0, new double[] { 0, 0 }, new double[] { 0, 0 }, 0);
            }
        }

        /// <summary>
        /// Creates a new form-diagram node at pt and attaches the external force there.
        /// </summary>
        public Force[] AddForce(Coord3D force, Coord3D pt, bool isPushing = false)
        {
            RealNumericNode anchor = CreateRealNumericNode(pt);
            return AddForce(force, anchor, isPushing);
        }
        
        /// <summary>
        /// Creates two Force objects at the same anchor, with edges in opposite directions between
        /// the anchor and NodeAtInfinity and the alphabetic nodes swapped. Neither id enters Temp,
        /// so GetExteriorInteriorForces reports both as exterior.
        /// </summary>
        private Force[] AddForce(Coord3D force, RealNumericNode anchor, bool isPushing = false)
        {
            AlphabeticNode useless = UselessPoint;
            AlphabeticNode anchor2Node = CreateAlphabeticNode(force);
            Force f1 = Core_CreateForce(anchor, isPushing);
            Force f2 = Core_CreateForce(anchor, isPushing);
            Core_CreateEdge(EdgeType.Force_Single, anchor, NodeAtInfinity, useless, anchor2Node, f1);
            Core_CreateEdge(EdgeType.Force_Single, NodeAtInfinity, anchor, anchor2Node, useless, f2);

            return new Force[] {f1,f2};
        }

        /// <summary>
        /// Candidates are the closest point on each line in rhinoBars and every form-diagram node;
        /// the one nearest to pt is returned. Exactly equal candidate points are kept once. With no
        /// candidates the result is a default Point3d, the origin. List.Sort is not stable, so
        /// which of several equally distant candidates wins is not fixed.
        /// </summary>
        internal Rhino.Geometry.Point3d ClosestPt(Rhino.Geometry.Point3d pt)
        {
            Dictionary<Rhino.Geometry.Point3d, double> dict = new Dictionary<Rhino.Geometry.Point3d, double>();

            // rhinoBars is scanned only when Bars is non-empty.
            if (this.Bars.Length != 0)
            {
                foreach (Rhino.Geometry.LineCurve l in this.rhinoBars)
                {
                    Rhino.Geometry.Point3d cPt = CompGeometry.ClosestPtOnSegment(pt, l);
                    if (!dict.Keys.Contains(cPt))
                    {
                        dict.Add(cPt, pt.DistanceTo(cPt));
                    }
                }
            }

            foreach (var n in this.NodesInFormDiagram)
            {
                Rhino.Geometry.Point3d nPt = n.Coord;
                if (!dict.Keys.Contains(nPt))
                {
                    dict.Add(nPt, pt.DistanceTo(nPt));
                }
            }

            if (dict.Keys.Count == 0)
            {
                return new Rhino.Geometry.Point3d();
            }
            else
            {
                List<KeyValuePair<Rhino.Geometry.Point3d, double>> sortVal = dict.ToList();
                sortVal.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));
                return sortVal[0].Key;
            }

        }

        /// <summary>
        /// Returns compression bar lines, the other bar lines, the distinct bar endpoints, the
        /// coordinates of every form-diagram node, and all bar lines with the compression ones
        /// first. ComputeMetrics uses the last list for crossings and the endpoints for the hull
        /// area.
        /// </summary>
        internal Tuple<List<Rhino.Geometry.LineCurve>, List<Rhino.Geometry.LineCurve>, List<Rhino.Geometry.Point3d>, List<Rhino.Geometry.Point3d>, List<Rhino.Geometry.LineCurve>> GetNodesBars()
        {
            List<Rhino.Geometry.LineCurve> positiveCurves = new List<Rhino.Geometry.LineCurve>();
            List<Rhino.Geometry.LineCurve> negativeCurves = new List<Rhino.Geometry.LineCurve>();
            List<Rhino.Geometry.Point3d> barPoints = new List<Rhino.Geometry.Point3d>();
            List<Rhino.Geometry.Point3d> nodePoints = new List<Rhino.Geometry.Point3d>();

            foreach (Bar bar in this.Bars)
            {
                Rhino.Geometry.Point3d proPoint_1 = new Rhino.Geometry.Point3d(bar.Form_a.Coord.X, bar.Form_a.Coord.Y, bar.Form_a.Coord.Z);
                Rhino.Geometry.Point3d proPoint_2 = new Rhino.Geometry.Point3d(bar.Form_b.Coord.X, bar.Form_b.Coord.Y, bar.Form_b.Coord.Z);
                // Endpoints shared by several bars appear once in barPoints; the comparison is
                // exact.
                if (!barPoints.Contains(proPoint_1)) { barPoints.Add(proPoint_1); }
                if (!barPoints.Contains(proPoint_2)) { barPoints.Add(proPoint_2); }
                Rhino.Geometry.LineCurve barLine = new Rhino.Geometry.LineCurve(proPoint_1, proPoint_2);
                if (bar.isInCompression) { positiveCurves.Add(barLine); }
                else { negativeCurves.Add(barLine); }
            }

            List<Rhino.Geometry.LineCurve> allCurves = new List<Rhino.Geometry.LineCurve>(positiveCurves);
            allCurves.AddRange(negativeCurves);

            foreach (RealNumericNode n in this.NodesInFormDiagram)
            {
                nodePoints.Add(n.Coord);
            }

            return new Tuple<List<Rhino.Geometry.LineCurve>, List<Rhino.Geometry.LineCurve>, List<Rhino.Geometry.Point3d>, List<Rhino.Geometry.Point3d>, List<Rhino.Geometry.LineCurve>>(positiveCurves, negativeCurves, barPoints, nodePoints, allCurves);
        }

        /// <summary>
        /// Draws each force as a segment along its Direction, kept radius away from the anchor and
        /// Magnitude * scale_force long for a unit Direction. Pulling forces point away from the
        /// anchor; pushing forces lie on the opposite side and end radius short of it. Example:
        /// anchor (0,0,0), Direction (1,0,0), magnitude 2, scale 0.5 and radius 0.1 give
        /// (0.1,0,0)-(1.1,0,0) when pulling and (-1.1,0,0)-(-0.1,0,0) when pushing. Forces whose id
        /// is in Temp go to the second list.
        /// </summary>
        internal Tuple<List<Rhino.Geometry.LineCurve>, List<Rhino.Geometry.LineCurve>> GetExteriorInteriorForces(double scale_force = 1, double radius = 0)
        {
            List<Rhino.Geometry.LineCurve> exteriorForces = new List<Rhino.Geometry.LineCurve>();
            List<Rhino.Geometry.LineCurve> interiorForces = new List<Rhino.Geometry.LineCurve>();

            foreach (Force f in this.Forces)
            {
                Rhino.Geometry.Point3d forcePoint1, forcePoint2;
                if (!f.IsPushing)
                {
                    forcePoint1 = f.Anchor.Coord + f.Direction * radius;
                    forcePoint2 = f.Anchor.Coord + f.Direction * (f.Magnitude * scale_force + radius);
                }
                else
                {
                    forcePoint1 = f.Anchor.Coord - f.Direction * (f.Magnitude * scale_force + radius);
                    forcePoint2 = f.Anchor.Coord - f.Direction * radius;
                }
                Rhino.Geometry.LineCurve forceCurve = new Rhino.Geometry.LineCurve(forcePoint1, forcePoint2);
                if (!this.Temp.Contains(f.Id)) { exteriorForces.Add(forceCurve); }
                else { interiorForces.Add(forceCurve); }
            }

            return new Tuple<List<Rhino.Geometry.LineCurve>, List<Rhino.Geometry.LineCurve>>(exteriorForces, interiorForces);
        }

        /// <summary>
        /// Returns a CSV header and one data row built from ComputeMetrics and Temp.Count. The row
        /// starts with the energy value (Item4) so that each value sits under its header, followed
        /// by bars, nodes, crossings, interim forces, the length range, the magnitude range and the
        /// area.
        /// </summary>
        internal List<string> GetTabularPerformance()
        {
            List<string> factsList = new List<string>();

            string factsHeaders = "static action,# of bars,# of nodes,# of bar intersections,# of interim forces,min bar lengths,max bar lengths,min force magnitudes,max force magnitudes,area/volume";

            factsList.Add(factsHeaders);

            var tupleFacts = this.ComputeMetrics();

            factsList.Add(tupleFacts.Item4.ToString() + "," + tupleFacts.Item1.ToString() + "," + tupleFacts.Item2.ToString() + "," + tupleFacts.Item3.ToString() + "," + Temp.Count.ToString() + "," + tupleFacts.Item5[0].ToString() + "," + tupleFacts.Item5[1].ToString() + "," + tupleFacts.Item6[0].ToString() + "," + tupleFacts.Item6[1].ToString() + "," + tupleFacts.Item7.ToString());

            return factsList;
        }

        /// <summary>
        /// Returns a CSV header and one row per PoliciesHistory entry, in the dictionary's
        /// enumeration order. The step column is key - 1, so the first step prints 0. Each row also
        /// reads ForcesHistory[key], which throws if that key was never saved. With numbered set,
        /// enum values are written as byte codes, with forceSetType shifted up by one and both
        /// entropy rates shifted down by one; otherwise enum names are written.
        /// </summary>
        internal List<string> GetTabularHistory(bool numbered)
        {
            List<string> factsList = new List<string>();

            if (this.PoliciesHistory!= null)
            {
                string pHHeaders = "step,force(s)_sel,force_type,top_config,force_sel_seed,node_place,min_length,maximum_length,node_place_seed,force_indetery,n1,n2,n3,force_indeter_seed,eR_pref,eR_applied,f1tX,f1tY,f1tZ,f2tX,f2tY,f2tZ,f3tX,f3tY,f3tZ,f4tX,f4tY,f4tZ,faX,faY,faZ,fbX,fbY,fbZ,fcX,fcY,fcZ,fdX,fdY,fdZ,feX,feY,feZ,ffX,ffY,ffZ,pt4X,pt4Y,pt4Z";

                factsList.Add(pHHeaders);

                foreach (var item in this.PoliciesHistory)
                {
                    var key = item.Key;
                    var value = item.Value;
                    var forcesM = this.ForcesHistory[key];

                    string iter = (key - 1).ToString() + ",";

                    // describing forces
                    if (!numbered)
                    {
                        // Fifteen values follow the step: four for force selection, four for node
                        // placement, five for indeterminacies (rule, three magnitudes, seed) and
                        // the two entropy rates. force_magnitudes needs at least three entries,
                        // and a missing force-selection seed prints '-'.
                        iter = iter + value.Item1.forceSelectionRule.ToString() + "," + value.Item1.forceSetType.ToString() + "," + value.Item1.topologicalConfiguration.ToString() + "," + (value.Item1.seedNumber.HasValue ? value.Item1.seedNumber.ToString() : "-") + "," +
                            value.Item2.nodePlacementRule.ToString() + "," + value.Item2.minimumDistance.ToString() + "," + value.Item2.maximumDistance.ToString() + "," +  value.Item2.seedNumber.ToString() + "," +
                            value.Item3.forceIndeterminaciesRule.ToString() + "," + AlgebraRoutines.Round(value.Item3.force_magnitudes[0]).ToString() + "," + AlgebraRoutines.Round(value.Item3.force_magnitudes[1]).ToString() + "," + AlgebraRoutines.Round(value.Item3.force_magnitudes[2]).ToString() + "," + value.Item3.seedNumber.ToString() + "," + value.Item6.ToString() + "," + value.Item7.ToString() + ",";
                    }
                    else
                    {
                        // Carries the same fields as the named branch, as numbers, but the
                        // force-selection seed is written with ToString alone rather than '-'.
                        iter = iter + (byte)value.Item1.forceSelectionRule + "," + ((byte)value.Item1.forceSetType+1) + "," + (byte)value.Item1.topologicalConfiguration + "," + (value.Item1.seedNumber.ToString()) + "," + (byte)value.Item2.nodePlacementRule + "," + value.Item2.minimumDistance.ToString() + "," + value.Item2.maximumDistance.ToString() + "," + value.Item2.seedNumber.ToString() + "," + (byte)value.Item3.forceIndeterminaciesRule + "," + AlgebraRoutines.Round(value.Item3.force_magnitudes[0]).ToString() + "," + AlgebraRoutines.Round(value.Item3.force_magnitudes[1]).ToString() + "," + AlgebraRoutines.Round(value.Item3.force_magnitudes[2]).ToString() + "," + value.Item3.seedNumber.ToString() + "," + ((byte)value.Item6-1) + "," + ((byte)value.Item7-1) + ",";
                    }
                    
                    //facts
                    iter = iter + AlgebraRoutines.Round(forcesM[0].X).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[0].Y).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[0].Z).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[1].X).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[1].Y).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[1].Z).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[2].X).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[2].Y).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[2].Z).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[3].X).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[3].Y).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[3].Z).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[4].X).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[4].Y).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[4].Z).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[5].X).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[5].Y).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[5].Z).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[6].X).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[6].Y).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[6].Z).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[7].X).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[7].Y).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[7].Z).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[8].X).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[8].Y).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[8].Z).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[9].X).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[9].Y).ToString() + "," +
                        AlgebraRoutines.Round(forcesM[9].Z).ToString() + "," +
                        AlgebraRoutines.Round(value.Item5.X).ToString() + "," +
                        AlgebraRoutines.Round(value.Item5.Y).ToString() + "," +
                        AlgebraRoutines.Round(value.Item5.Z).ToString();

                    // The row now holds 49 values. They are the step, the 15 policy values, then
                    // the ten result vectors as X, Y, Z triples in ForcesHistory order (a1, a2,
                    // a3, d, e1, e2, e3, m1, m2, m3) under f1t..f4t and fa..ff, and finally pt4.
                    factsList.Add(iter);
                }
            }

            return factsList;
        }
    }
}
