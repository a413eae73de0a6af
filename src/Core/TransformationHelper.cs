using System;
using System.Collections.Generic;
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

        internal static Coord3D[] SolveRuleFinal(ForceSet forceSet, Point3d node, EntropyRate entropyRate, double[] magnitudes)
        {
            throw new NotImplementedException();
        }

        internal static Tuple<ForceSet, Point3d, EntropyRate> GetFinalPolicy(ModelWithDomain model, List<ForceSet> forceSets, NodePlacement nodePlacement, EntropyRate preferred, bool fallback, int attempts)
        {
            throw new NotImplementedException();
        }
    }
}
