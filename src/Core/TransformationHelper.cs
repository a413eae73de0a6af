using System;
using System.Collections.Generic;
using System.Linq;
using Libra.GH_Integration;
using MathNet.Numerics.LinearAlgebra;
using Rhino.Geometry;

namespace Libra.Core
{
    /// <summary>
    /// Helpers of the transformation step: random draws, and the maps from the numbers the
    /// components take (their value lists and descriptions) to the rule enums.
    /// </summary>
    public static class TransformationHelper
    {
        /// <summary>
        /// A factor in [0,1) drawn from the given generator.
        /// </summary>
        internal static double RandomDoubleNumber(Random random)
        {
            return random.NextDouble();
        }

        /// <summary>
        /// A value in [lower, upper) drawn from the given generator.
        /// </summary>
        internal static double RandomBoundedValue(Random random, double lower, double upper)
        {
            return lower + random.NextDouble() * (upper - lower);
        }

        /// <summary>
        /// Maps a parameter t in [0,1] to the (u,v) parameters of a planar domain, or (u,v,w) of a
        /// spatial one: t runs along the first direction, through the middle of the others.
        /// </summary>
        internal static double[] RemapTparam(double t, bool planar)
        {
            return planar ? new double[] { t, 0.5 } : new double[] { t, 0.5, 0.5 };
        }

        /// <summary>
        /// -1, 0 and 1 are converge, stagnate and diverge.
        /// </summary>
        public static EntropyRate RemapEntropyRate(this int value)
        {
            return ToEnum(value + 1, EntropyRate.Undefined);
        }

        public static NodePlacementRule RemapNodePlacementRule(this int value)
        {
            return ToEnum(value, NodePlacementRule.Undefined);
        }

        public static NodePlacementRule RemapNodePlacementRule(this int? value)
        {
            return value.HasValue ? value.Value.RemapNodePlacementRule() : NodePlacementRule.Undefined;
        }

        public static ForceSelectionRule RemapForceSelectionRule(this int value)
        {
            return ToEnum(value, ForceSelectionRule.Undefined);
        }

        /// <summary>
        /// 0, 1 and 2 are monomial, binomial and trinomial.
        /// </summary>
        public static ForceSetType RemapForceSetType(this int value)
        {
            return ToEnum(value, ForceSetType.Undefined);
        }

        /// <summary>
        /// 0, 1 and 2 are inbetween, peripheral and central.
        /// </summary>
        public static TopologicalConfiguration RemapTopologicalConfiguration(this int value)
        {
            return ToEnum(value, TopologicalConfiguration.Undefined);
        }

        public static ForceIndeterminaciesRule RemapForceIndeterminaciesRule(this int? value)
        {
            return value.HasValue ? ToEnum(value.Value, ForceIndeterminaciesRule.Undefined) : ForceIndeterminaciesRule.Undefined;
        }

        public static Constraint RemapTransformationConstraint(this int value)
        {
            return ToEnum(value, Constraint.Undefined);
        }

        private static T ToEnum<T>(int value, T undefined) where T : struct, Enum
        {
            if (value < 0 || value > byte.MaxValue) return undefined;
            T result = (T)Enum.ToObject(typeof(T), value);
            return Enum.IsDefined(typeof(T), result) ? result : undefined;
        }

        /// <summary>
        /// The vectors of one transformation, in the order UpdateModel reads them: a1..a3 (new
        /// interim forces at the set's points), d (the interim force at the node), e1..e3 (bars
        /// p1-p2, p2-p3, p3-p1, as the force each exerts on its first point) and m1..m3 (bars from
        /// the node to p1..p3, as the force each exerts on the node). A zero vector adds nothing.
        /// The bars take over the set's interim forces: at each point, its old interim force is
        /// what the new bars exert on it plus its new interim force, so every node stays in
        /// equilibrium, and the node gets the interim force that balances its bars. The entropy
        /// rate decides which points give up their interim force entirely (converge: both points
        /// of a pair, stagnate: the point whose line of action the node lies on); the bars meeting
        /// there are solved for that, and every other bar carries the magnitude of its slot
        /// (positive in compression).
        /// </summary>
        internal static Coord3D[] SolveRuleFinal(ForceSet forceSet, Point3d node, EntropyRate entropyRate, double[] magnitudes)
        {
            var points = new List<Point3d> { forceSet.Point1.Coord };
            var forces = new List<Vector3d> { forceSet.Force1.Direction * forceSet.Force1.Magnitude };
            if (forceSet.Type != ForceSetType.Monomial)
            {
                points.Add(forceSet.Point2.Coord);
                forces.Add(forceSet.Force2.Direction * forceSet.Force2.Magnitude);
            }
            if (forceSet.Type == ForceSetType.Trinomial)
            {
                points.Add(forceSet.Point3.Coord);
                forces.Add(forceSet.Force3.Direction * forceSet.Force3.Magnitude);
            }
            // The node as point 3; a node on one of the set's points is that point.
            int nodeIndex = points.FindIndex(pt => pt.DistanceTo(node) < CompGeometry.Tolerance);
            while (points.Count < 3) points.Add(new Point3d());
            points.Add(node);
            int q = nodeIndex >= 0 ? nodeIndex : 3;

            // Bars as (first end, second end, slot): slots 0..2 are e1..e3, 3..5 are m1..m3.
            var bars = new List<Tuple<int, int, int>>();
            void AddBar(int from, int to, int slot)
            {
                if (from != to)
                    bars.Add(Tuple.Create(from, to, slot));
            }
            TopologicalConfiguration config = forceSet.Configuration;
            switch (forceSet.Type)
            {
                case ForceSetType.Monomial:
                    AddBar(q, 0, 3);
                    break;
                case ForceSetType.Binomial when config == TopologicalConfiguration.Peripheral:
                    AddBar(0, 1, 0);
                    AddBar(q, 1, 4);
                    break;
                case ForceSetType.Binomial:
                    AddBar(q, 0, 3);
                    AddBar(q, 1, 4);
                    break;
                case ForceSetType.Trinomial when config == TopologicalConfiguration.Peripheral:
                    AddBar(0, 1, 0);
                    AddBar(1, 2, 1);
                    AddBar(q, 2, 5);
                    break;
                case ForceSetType.Trinomial when config == TopologicalConfiguration.Inbetween:
                    AddBar(1, 2, 1);
                    AddBar(q, 0, 3);
                    AddBar(q, 1, 4);
                    break;
                case ForceSetType.Trinomial:
                    AddBar(q, 0, 3);
                    AddBar(q, 1, 4);
                    AddBar(q, 2, 5);
                    break;
            }

            // The points that give up their interim force entirely.
            var released = new List<int>();
            if (entropyRate == EntropyRate.Converge && forceSet.Type == ForceSetType.Binomial && config != TopologicalConfiguration.Peripheral)
                released.AddRange(new[] { 0, 1 });
            else if (entropyRate == EntropyRate.Stagnate && forceSet.Type != ForceSetType.Trinomial)
                released.Add(forceSet.Type == ForceSetType.Binomial && config == TopologicalConfiguration.Peripheral ? 1 : 0);
            released.Remove(q);

            // Unit vector along each bar, from its second end to its first: a positive magnitude
            // (compression) pushes the first end away from the second.
            Vector3d Along(Tuple<int, int, int> bar)
            {
                Vector3d v = points[bar.Item1] - points[bar.Item2];
                v.Unitize();
                return v;
            }
            double[] magnitude = bars.Select(b => b.Item3 % 3 < magnitudes.Length ? magnitudes[b.Item3 % 3] : 0.0).ToArray();
            var unknown = Enumerable.Range(0, bars.Count).Where(k => released.Contains(bars[k].Item1) || released.Contains(bars[k].Item2)).ToList();
            if (unknown.Count > 0)
            {
                // At each released point the bars' forces on it make up its interim force.
                var A = Matrix<double>.Build.Dense(3 * released.Count, unknown.Count);
                var b = Vector<double>.Build.Dense(3 * released.Count);
                for (int r = 0; r < released.Count; r++)
                {
                    int i = released[r];
                    Vector3d rest = forces[i];
                    for (int k = 0; k < bars.Count; k++)
                    {
                        if (bars[k].Item1 != i && bars[k].Item2 != i)
                            continue;
                        Vector3d onPoint = bars[k].Item1 == i ? Along(bars[k]) : -Along(bars[k]);
                        int c = unknown.IndexOf(k);
                        if (c < 0)
                        {
                            rest -= onPoint * magnitude[k];
                            continue;
                        }
                        A[3 * r, c] = onPoint.X;
                        A[3 * r + 1, c] = onPoint.Y;
                        A[3 * r + 2, c] = onPoint.Z;
                    }
                    b[3 * r] = rest.X;
                    b[3 * r + 1] = rest.Y;
                    b[3 * r + 2] = rest.Z;
                }
                Vector<double> x = A.QR().Solve(b);
                for (int c = 0; c < unknown.Count; c++) magnitude[unknown[c]] = x[c];
            }

            var results = new Coord3D[10];
            var onPoints = new Vector3d[4];
            for (int k = 0; k < bars.Count; k++)
            {
                Vector3d onFirst = Along(bars[k]) * magnitude[k];
                onPoints[bars[k].Item1] += onFirst;
                onPoints[bars[k].Item2] -= onFirst;
                int slot = bars[k].Item3;
                results[4 + slot] = onFirst.ToCoord3D();
            }
            for (int i = 0; i < forces.Count; i++)
                if (i != q && !released.Contains(i)) results[i] = (forces[i] - onPoints[i]).ToCoord3D();
            // The node's interim force balances its bars.
            results[3] = (-onPoints[q]).ToCoord3D();
            return results;
        }

        /// <summary>
        /// Picks the transformation to apply: for the preferred entropy rate first and then, when
        /// allowed, for the other rates in order of closeness to it, the first of at most
        /// setsPerRate force sets (in the order the selection rule gave them) whose domain for the
        /// rate holds a point that the node placement approves. The rate tried is the rate
        /// applied. Null when none fits.
        /// </summary>
        internal static Tuple<ForceSet, Point3d, EntropyRate> GetFinalPolicy(ModelWithDomain model, List<ForceSet> forceSets, NodePlacement nodePlacement, EntropyRate preferred, bool otherRates, int setsPerRate)
        {
            var rates = new List<EntropyRate> { preferred };
            if (otherRates)
                rates.AddRange(new[] { EntropyRate.Converge, EntropyRate.Stagnate, EntropyRate.Diverge }
                    .Where(r => r != preferred).OrderBy(r => Math.Abs((int)r - (int)preferred)));

            foreach (EntropyRate rate in rates)
            {
                foreach (ForceSet forceSet in forceSets.Take(setsPerRate))
                {
                    if (nodePlacement.constrLengths && !RuleForceSelection.ForceSetSatisfiesConstrLengths(forceSet, nodePlacement)) continue;
                    Domain domain = model.SimplifiedDomain(forceSet, rate);
                    if (domain.isEmpty) continue;
                    if (nodePlacement.constrLengths && model.IsDesignDomainPlanar && forceSet.Type != ForceSetType.Trinomial)
                    {
                        domain = model.Designdomain.ConstrainedAndSimplifiedDomainPlanar(domain, forceSet, nodePlacement, rate);
                        if (domain.isEmpty) continue;
                    }
                    Tuple<bool, Point3d> point = nodePlacement.GetPoint(model, domain, forceSet);
                    if (point.Item1) return Tuple.Create(forceSet, point.Item2, rate);
                }
            }
            return null;
        }
    }
}
